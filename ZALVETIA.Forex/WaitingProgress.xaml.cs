/*
 * Splash window. After its content renders, it runs CallbackMethod if one is set, shows the window
 * it was given, then closes itself. Queuing this at Background priority lets the splash paint
 * first.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace ZALVETIA.Forex {
	/// <summary>
	/// 启动画面：显示后执行 CallbackMethod，执行完关闭
	/// </summary>
	public partial class WaitingProgress : Window {
		private Window window;

		/// <summary>
		/// window 是正在启动的窗体，它还没有显示，不能作为 Owner
		/// </summary>
		public WaitingProgress(Window window) {
			InitializeComponent();
			this.window = window;
		}

		public Action CallbackMethod { get; set; }

		private void Window_ContentRendered(object sender, EventArgs e) {
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
				if (CallbackMethod != null)
					CallbackMethod();
				// 先显示启动的窗体再关闭，前台窗口不会落到别的程序
				window.Show();
				Close();
			}));
		}
	}
}
