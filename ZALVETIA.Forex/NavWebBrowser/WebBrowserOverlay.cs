/*
 * Keeps a WebBrowser in a borderless owned window laid over a target element, shifted by an offset
 * from the target's top-left corner. When the target first loads, its window becomes the overlay's
 * owner and the overlay is shown. From then on, each move of that owner and each resize of the
 * target calls Reposition. Reposition maps the offset corner to screen pixels and moves the
 * overlay there, sized to the rest of the target. Show and Hide are for the caller; a Close on the
 * overlay is cancelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace ZALVETIA.Forex.NavWebBrowser
{
    /// <summary>
    /// WebBrowser 总是画在 WPF 内容之上，所以把它放进一个无边框的从属窗口，
    /// 盖在目标元素上，随主窗口移动和目标元素大小改变而移动
    /// </summary>
    public class WebBrowserOverlay
    {
        private FrameworkElement placementTarget;
        private Window owner;
        private Window form;
        private int offsetX;
        private int offsetY;

        /// <param name="placementTarget">被覆盖的元素</param>
        /// <param name="offsetX">相对目标元素左边的偏移</param>
        /// <param name="offsetY">相对目标元素上边的偏移</param>
        public WebBrowserOverlay(FrameworkElement placementTarget, int offsetX, int offsetY)
        {
            this.placementTarget = placementTarget;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            WebBrowser = new WebBrowser();
            form = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Content = WebBrowser
            };

            // 覆盖窗口只随主窗口显示和隐藏，不能单独关闭
            form.Closing += (sender, e) => e.Cancel = true;
            placementTarget.SizeChanged += (sender, e) => Reposition();
            // 主窗口显示之后才能作为 Owner
            placementTarget.Loaded += (sender, e) =>
            {
                // Loaded can fire more than once, for example when the element re-enters the tree.
                // This check stops a second LocationChanged hook and a second Show.
                if (owner == null)
                {
                    owner = Window.GetWindow(placementTarget);
                    owner.LocationChanged += (s, args) => Reposition();
                    form.Owner = owner;
                    Show();
                }
            };
        }

        public WebBrowser WebBrowser { get; private set; }

        public void Show()
        {
            form.Show();
            Reposition();
        }

        public void Hide()
        {
            form.Hide();
        }

        private void Reposition()
        {
            HwndSource source = (HwndSource)PresentationSource.FromVisual(placementTarget);
            // Nothing moves while the target has no window or the overlay is hidden, which is why
            // Show calls Reposition again after showing.
            if (source == null || !form.IsVisible)
            {
                return;
            }
            Matrix toDevice = source.CompositionTarget.TransformToDevice;
            Point topLeft = placementTarget.TransformToAncestor(source.RootVisual).Transform(new Point(offsetX, offsetY));
            // The size is the target's size minus the offsets, scaled to device pixels. Example:
            // at 144 DPI, a target 400 wide with offsetX 10 gives (400 - 10) × 1.5 = 585.
            Point size = toDevice.Transform(new Point(placementTarget.ActualWidth - offsetX, placementTarget.ActualHeight - offsetY));
            // The corner is first found in the root visual's coordinates, then scaled to device
            // pixels, then turned from client into screen coordinates.
            Win32.POINT point = new Win32.POINT(toDevice.Transform(topLeft));
            Win32.ClientToScreen(source.Handle, ref point);
            Win32.MoveWindow(new WindowInteropHelper(form).Handle, point.X, point.Y, (int)size.X, (int)size.Y, true);
        }
    }
}
