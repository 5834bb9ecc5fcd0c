/*
 * Wraps a Windows Forms tray icon in a WPF control. The icon comes from the favicon.ico
 * application resource and becomes visible as soon as the control is built. A right-button release
 * opens the control's WPF ContextMenu at the cursor. A double click is raised again as the WPF
 * MouseDoubleClick routed event. The balloon members pass straight through to the wrapped icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace ZALVETIA.Forex.Controls
{
    /// <summary>
    /// 托盘图标：右键打开 ContextMenu，双击引发 MouseDoubleClick
    /// </summary>
    public class NotifyIcon : Control
    {
        private System.Windows.Forms.NotifyIcon notifyIcon;

        public NotifyIcon()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.Icon = new System.Drawing.Icon(Application.GetResourceStream(new Uri("favicon.ico", UriKind.Relative)).Stream);
            notifyIcon.MouseUp += NotifyIcon_MouseUp;
            notifyIcon.MouseDoubleClick += NotifyIcon_MouseDoubleClick;
            notifyIcon.Visible = true;
            // 程序以 Environment.Exit 结束，退出时移除图标
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => notifyIcon.Dispose();
        }

        public string BalloonTipTitle
        {
            get { return notifyIcon.BalloonTipTitle; }
            set { notifyIcon.BalloonTipTitle = value; }
        }

        public string BalloonTipText
        {
            get { return notifyIcon.BalloonTipText; }
            set { notifyIcon.BalloonTipText = value; }
        }

        public void ShowBalloonTip(int timeout)
        {
            notifyIcon.ShowBalloonTip(timeout);
        }

        private void NotifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the right button is handled, and only when a menu is set; any other release
            // does nothing.
            if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
            {
                // MousePoint places the menu at the cursor rather than relative to the control.
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
                // 菜单窗口成为前台窗口，点击别处时菜单才会关闭
                HwndSource source = (HwndSource)PresentationSource.FromVisual(ContextMenu);
                // If no window is found for the menu, the foreground step is skipped, but the menu
                // is still open.
                if (source != null)
                {
                    Win32.SetForegroundWindow(source.Handle);
                }
            }
        }

        private void NotifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Left is the fallback, so any button other than right or middle is reported as left.
            MouseButton button = MouseButton.Left;
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                button = MouseButton.Right;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                button = MouseButton.Middle;
            }
            // The Forms event carries no WPF device or timestamp, so the primary mouse and
            // Environment.TickCount are used.
            RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, button) { RoutedEvent = MouseDoubleClickEvent });
        }
    }
}
