/*
 * Main window of a tray-resident app. The constructor shows a modal progress dialog and passes
 * StartProgram to it as a callback. That setup sizes the window, subscribes to a duplex news
 * channel, loads a web notice panel and reads settings from SQLite, then starts two background
 * threads: an update check and a calendar alert loop. Tabs in canvasButton swap one content
 * control in gridContainer. Closing either hides the window to the tray or, when isexit is true,
 * cleans up and ends the process.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Threading;
using System.Configuration;
using System.ServiceModel;
using System.Reflection;
using mshtml;

using ZALVETIA.Forex.NavWebBrowser;
using ZALVETIA.Forex.Controls;
using ZALVETIA.Forex.Business;
using CS.PushNews.Interface;
using ZALVETIA.Update.Interface;

namespace ZALVETIA.Forex {
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window {
		private Controls.Currency controlsCurrency;
		private Controls.Calendar controlsCalendar;
		private Controls.News controlsNews;
		private Controls.Strategy controlsStrategy;

		/// <summary>
		/// When false, OnClosing cancels and hides the window instead of exiting. It is set from
		/// the close-to-notifybar setting at startup and after Options, and forced true by the tray
		/// Exit item.
		/// </summary>
		private bool isexit = false;
		private bool isnotify = false;

		private SQLiteHelper dbhelper;
		private SysConfig sysConfig;
		private IPublisher notifyProxy;
		private NotifyNewsCallBack notifyCallback;

		private DuplexChannelFactory<IPublisher> notifyChannelFactory;

		private WebBrowserOverlay webBrowserOverlay;

		public MainWindow() {
			InitializeComponent();
			WaitingProgress waitingProgress = new WaitingProgress(this);
			// ShowDialog blocks, so the constructor returns only after the progress dialog closes.
			waitingProgress.CallbackMethod = StartProgram;
			waitingProgress.ShowDialog();
		}

		private void StartProgram() {
			// Order matters: RegistNotice creates webBrowserOverlay, which the panel, tray and
			// closing handlers use. BeginNotify, started last, needs both notifyCallback and
			// dbhelper to exist already.
			ResizeWindow();
			RegistNotifyNews();
			RegistNotice();

			sysConfig = new SysConfig();
			Title = sysConfig.Name1st;
			// Background threads do not keep the process alive, and the update check stays off the
			// UI thread.
			new Thread(CheckHasNewSoft) { IsBackground = true, Priority = ThreadPriority.Normal }.Start();

			dbhelper = new SQLiteHelper();
			// The stored setting means "close to tray", so exiting is its inverse.
			isexit = !dbhelper.CheckCloseToNotifybar();
			isnotify = dbhelper.CheckNotifybarAlert();

			controlsCurrency = new Controls.Currency();
			gridContainer.Children.Add(controlsCurrency);

			new Thread(BeginNotify) { IsBackground = true, Priority = ThreadPriority.Normal }.Start();
		}

		/// <summary>
		/// 适应窗体大小
		/// </summary>
		private void ResizeWindow() {
			// Tests run from smallest to largest. For a 1366x768 screen, the first test fails
			// (1366 > 1152) and the second fails (1366 > 1360). The third passes (1366 <= 1440,
			// 768 <= 900), giving 1200x700. A 1280x1024 screen fails every test (1024 > 900) and
			// gets 1200x720.
			double screenX = System.Windows.SystemParameters.PrimaryScreenWidth;
			double screenY = System.Windows.SystemParameters.PrimaryScreenHeight;
			if (screenX <= 1152 && screenY <= 864) {
				Width = 990;
				Height = 680;
			} else {
				if (screenX <= 1360 && screenY <= 768) {
					Width = 1100;
					Height = 680;
				} else {
					if (screenX <= 1440 && screenY <= 900) {
						Width = 1200;
						Height = 700;
					} else {
						Width = 1200;
						Height = 720;
					}
				}
			}
		}

		/// <summary>
		/// 检查软件是否需要升级
		/// </summary>
		private void CheckHasNewSoft() {
			// Declared outside the try block so that finally can abort the channel on every path.
			ChannelFactory<IUpdate> channelFactory = null;
			try {
				FileInfo fi = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "\\Update\\Update.exe");
				// With no updater on disk, the service is not contacted at all.
				if (fi.Exists) {
					//获取主版本号
					string primaryVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

					// The endpoint is resolved by the name "CheckUpdate" from the application's
					// configuration. The local file version is sent so the service can compare it.
					channelFactory = new ChannelFactory<IUpdate>("CheckUpdate");
					IUpdate proxy = channelFactory.CreateChannel();
					bool hasNewProduct = proxy.CheckNewProduct(primaryVersion);
					//发现有新版本
					if (hasNewProduct && MessageBox.Show("检测到有新版本的软件，该程序将自动为您更新！", "更新提示", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK) {
						System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
						startInfo.FileName = fi.FullName;
						startInfo.WorkingDirectory = fi.DirectoryName;
						Process.Start(startInfo);
					}
				}
			} catch (Exception) {
				// 检查失败（如更新服务不可用）时不提示更新，在后台线程抛出会使整个程序退出
			} finally {
				// Abort tears down the factory without a graceful close, which also works when it
				// is in a faulted state.
				if (channelFactory != null)
					channelFactory.Abort();
			}
		}

		/// <summary>
		/// 开始侦听提示
		/// </summary>
		private void BeginNotify() {
			// Polls every 60 seconds forever on a background thread, re-reading the alert switch
			// each pass so option changes take effect without a restart.
			while (true) {
				isnotify = dbhelper.CheckNotifybarAlert();
				notifyCallback.NotifybarAlert = isnotify;
				if (isnotify) {
					string tipTitle = "消息提示";
					
					DataTable dt = dbhelper.GetWaitAlertCalendar();
					foreach (DataRow dr in dt.Rows) {
						// Each pending row yields one balloon. After it is shown, status 0 is
						// written for that CID.
						int cid = Convert.ToInt32(dr["CID"]);
						DateTime publishTime = Convert.ToDateTime(dr["PublishTime"]);
						string country = dr["Country"].ToString();
						string cpi = dr["CPIName"].ToString();

						// For example, 14:05 with country "美国" and CPIName "CPI" gives
						// "14点05分将要公布美国CPI数据。".
						string tipText = string.Format("{0}将要公布{1}{2}数据。", publishTime.ToString("HH点mm分"), country, cpi);
						// NotifyIcon belongs to the UI thread, so the balloon is marshalled
						// through the Dispatcher. Invoke waits until the idle-priority work has
						// run.
						Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(
							delegate {
								this.NotifyIcon.BalloonTipTitle = tipTitle;
								this.NotifyIcon.BalloonTipText = tipText;
								this.NotifyIcon.ShowBalloonTip(3000);
							}));

						dbhelper.UpdateCalendarStatus(cid, 0);
						// The 3-second pause matches the 3000 ms balloon timeout so consecutive
						// tips do not replace each other. Three pending rows take about 9 seconds
						// before the 60-second wait.
						Thread.Sleep(3000);
					}
				}
				Thread.Sleep(60000);
			}
		}

		/// <summary>
		/// 注册软件提示订阅服务
		/// </summary>
		private void RegistNotifyNews() {
			try {
				notifyCallback = new NotifyNewsCallBack(this, isnotify);
				// The callback object is wrapped in an InstanceContext so the service can push to
				// it over the "NotifyNewsSubscriber" endpoint. Any failure escapes StartProgram.
				notifyChannelFactory = new DuplexChannelFactory<IPublisher>(new InstanceContext(notifyCallback), "NotifyNewsSubscriber");
				notifyProxy = notifyChannelFactory.CreateChannel();
				notifyProxy.Regist();
			} catch (Exception ex) {
				throw ex;
			}
		}

		/// <summary>
		/// 选择按钮
		/// </summary>
		private void Canvas_MouseDown(object sender, MouseButtonEventArgs e) {
			Canvas objCanvas = sender as Canvas;
			// The tag "Active" marks the selected tab; clicking it again does nothing.
			string activeTag = objCanvas.Tag == null ? "" : objCanvas.Tag.ToString();
			if (!activeTag.Equals("Active")) {
				//移除内容区域控件
				gridContainer.Children.Clear();
				//遍历按钮控件
				int buttonCount = VisualTreeHelper.GetChildrenCount(canvasButton);
				for (int i = 0; i < buttonCount; i++) {
					DependencyObject tempBtn = VisualTreeHelper.GetChild(canvasButton, i);
					if (tempBtn is Canvas) {
						Canvas tempCanvas = tempBtn as Canvas;
						//将其它选项卡样式切换到默认
						if (tempCanvas.Name != objCanvas.Name) {
							tempCanvas.Tag = string.Empty;
							tempCanvas.Background = null;
							
							//释放内容区域控件资源
							switch (tempCanvas.Name) {
								case "cvbtn_jshq":
									if (controlsCurrency != null) {
										controlsCurrency.Dispose();
										controlsCurrency = null;
									}
									break;
								case "cvbtn_cjrl":
									if (controlsCalendar != null) {
										controlsCalendar.Dispose();
										controlsCalendar = null;
									}
									break;
								case "cvbtn_jycl":
									controlsStrategy = null;
									break;
								case "cvbtn_gdbb":
									if (controlsNews != null) {
										controlsNews.Dispose();
										controlsNews = null;
									}
									break;
							}
						}
					}
				}

				// The new tab keeps the hover background permanently, because the enter and leave
				// handlers skip tabs tagged "Active".
				objCanvas.Tag = "Active";
				objCanvas.Background = new ImageBrush(new BitmapImage(new Uri("Images/btn_zi_bground.png", UriKind.Relative)));
				switch (objCanvas.Name) {
					case "cvbtn_jshq":
						controlsCurrency = new Controls.Currency();
						gridContainer.Children.Add(controlsCurrency);
						break;
					case "cvbtn_cjrl":
						controlsCalendar = new Controls.Calendar();
						gridContainer.Children.Add(controlsCalendar);
						break;
					case "cvbtn_jycl":
						controlsStrategy = new Controls.Strategy();
						gridContainer.Children.Add(controlsStrategy);
						break;
					case "cvbtn_gdbb":
						controlsNews = new Controls.News();
						gridContainer.Children.Add(controlsNews);
						break;
				}
			}
		}

		/// <summary>
		/// 拖曳窗体
		/// </summary>
		private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e) {
			if (e.LeftButton == MouseButtonState.Pressed)
				DragMove();
		}

		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			Image tempimg = sender as Image;
			// The image's Tag selects the action: "min" minimizes, and "max" and "normal" swap
			// with each other while toggling the window state. Any other tag closes the window.
			// Because the hover images are also chosen by Tag, the button's artwork follows the
			// swap.
			if (tempimg.Tag.ToString().Equals("min")) {
				WindowState = WindowState.Minimized;
			} else {
				if (tempimg.Tag.ToString().Equals("max")) {
					tempimg.Tag = "normal";
					WindowState = WindowState.Maximized;
				} else {
					if (tempimg.Tag.ToString().Equals("normal")) {
						tempimg.Tag = "max";
						WindowState = WindowState.Normal;
					} else
						Close();
				}
			}
		}

		private void Image_MouseEnter(object sender, MouseEventArgs e) {
			Image tempimg = sender as Image;
			// For example, Tag "min" loads Images/btn_over_min.png.
			string fileName = string.Format("Images/btn_over_{0}.png", tempimg.Tag);
			Uri uri = new Uri(fileName, UriKind.Relative);
			BitmapImage bitmapImage = new BitmapImage(uri);
			tempimg.Source = bitmapImage;
		}

		private void Image_MouseLeave(object sender, MouseEventArgs e) {
			Image tempimg = sender as Image;
			string fileName = string.Format("Images/btn_default_{0}.png", tempimg.Tag);
			Uri uri = new Uri(fileName, UriKind.Relative);
			BitmapImage bitmapImage = new BitmapImage(uri);
			tempimg.Source = bitmapImage;
		}

		private void Canvas_MouseEnter(object sender, MouseEventArgs e) {
			Canvas tempcv = sender as Canvas;
			string activeTag = tempcv.Tag == null ? "" : tempcv.Tag.ToString();
			// Only inactive tabs get the hover background, so leaving an active tab does not clear
			// its highlight.
			if (!activeTag.Equals("Active")) {
				Uri uri = new Uri("Images/btn_zi_bground.png", UriKind.Relative);
				BitmapImage bitmapImage = new BitmapImage(uri);
				ImageBrush imgBrush = new ImageBrush(bitmapImage);
				tempcv.Background = imgBrush;
			}
		}

		private void Canvas_MouseLeave(object sender, MouseEventArgs e) {
			Canvas tempcv = sender as Canvas;
			string activeTag = tempcv.Tag == null ? "" : tempcv.Tag.ToString();
			if (!activeTag.Equals("Active"))
				tempcv.Background = null;
		}

		/// <summary>
		/// Toggles the notice panel. The width changes by the same 174 as the right margin, so the
		/// content area keeps its size. The browser overlay is hidden or shown alongside divNotice.
		/// </summary>
		private void HideRightPanel_MouseDown(object sender, MouseButtonEventArgs e) {
			if (divNotice.Visibility == Visibility.Visible) {
				webBrowserOverlay.Hide();
				divNotice.Visibility = Visibility.Collapsed;
				divContainer.Margin = new Thickness(0);
				Width -= 174;
				btnNoticeSwitch.Source = new BitmapImage(new Uri("Images/notice_open.png", UriKind.Relative));
			}
			else {
				if (divNotice.Visibility == Visibility.Collapsed) {
					divContainer.Margin = new Thickness(0, 0, 174, 0);
					divNotice.Visibility = Visibility.Visible;
					Width += 174;
					btnNoticeSwitch.Source = new BitmapImage(new Uri("Images/notice_close.png", UriKind.Relative));
					webBrowserOverlay.Show();
				}
			}
		}

		private void ButtonSet_Click(object sender, RoutedEventArgs e) {
			cmenuSet.IsOpen = true;
		}

		protected override void OnClosing(CancelEventArgs args) {
			if (isexit == false) {
				args.Cancel = true;
				// The hide is queued at Background priority, so it runs after this closing handler
				// has returned with the close cancelled.
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback((obj) => {
					webBrowserOverlay.Hide();
					this.Hide();
					return null;
				}), null);
			} else {
				// Unregisters from the news service and deletes old calendar rows. Errors are
				// swallowed so that shutdown always continues.
				try {
					notifyProxy.UnRegist();
					notifyProxy = null;
					notifyCallback = null;
					notifyChannelFactory.Abort();
					notifyChannelFactory = null;

					dbhelper.DeleteOldCalendars();
				} catch (Exception) {
					// 通道出错（如服务已断开）时照常退出
				}
				// Environment.Exit ends the process outright, including the endless alert thread.
				Environment.Exit(0);
			}
		}

		/// <summary>
		/// 软件提示
		/// </summary>
		private void RegistNotice() {
			// The notice page address is built from the "Host" app setting, giving
			// {Host}/SUI/Notice.aspx.
			string host = ConfigurationManager.AppSettings["Host"];
			webBrowserOverlay = new WebBrowserOverlay(wbNoticeBorder, 0, 0);
			WebBrowser wb = webBrowserOverlay.WebBrowser;
			//显示动态公告
			wb.Navigate(string.Format("{0}/SUI/Notice.aspx", host));
			wb.LoadCompleted += new LoadCompletedEventHandler(wb_LoadCompleted);
		}

		private void wb_LoadCompleted(object sender, NavigationEventArgs e) {
			WebBrowser wb = (WebBrowser)sender;
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)wb.Document;
			// Scrolling is turned off only when the page body is shorter than the border that
			// hosts it.
			if (doc.body.offsetHeight < wbNoticeBorder.RenderSize.Height) {
				doc.documentElement.style.overflow = "hidden";
				doc.body.setAttribute("scroll", "no", 1);
			}
		}

		private void NotifyIcon_DoubleClick(object sender, MouseButtonEventArgs e) {
			// A left double-click toggles the window. On show, the overlay reappears only if the
			// notice panel is expanded.
			if (e.ChangedButton == MouseButton.Left) {
				if (this.IsVisible) {
					webBrowserOverlay.Hide();
					this.Hide();
				} else {
					this.Show();
					if (divNotice.Visibility == Visibility.Visible) {
						webBrowserOverlay.Show();
					} else {
						webBrowserOverlay.Hide();
					}
					this.Activate();
				}
			}
		}

		private void NotifyIconOpen_Click(object sender, RoutedEventArgs e) {
			this.Show();
			if (divNotice.Visibility == Visibility.Visible) {
				webBrowserOverlay.Show();
			}
			this.Activate();
		}

		private void NotifyIconExit_Click(object sender, RoutedEventArgs e) {
			// Forcing isexit makes OnClosing take the exit path regardless of the close-to-tray
			// setting.
			isexit = true;
			Close();
		}

		private void AboutUs_Click(object sender, RoutedEventArgs e) {
			AboutUs about = new AboutUs();
			about.ShowDialog();
		}

		private void Options_Click(object sender, RoutedEventArgs e) {
			Options options = new Options();
			// The close behaviour is re-read only when the dialog returns true.
			if (options.ShowDialog() == true)
				isexit = !dbhelper.CheckCloseToNotifybar();
		}

		private void VisitHost_Click(object sender, RoutedEventArgs e) {
			Process.Start(sysConfig.DomainName);
		}

		private void Update_Click(object sender, RoutedEventArgs e) {
			// Uses the same updater path as CheckHasNewSoft but launches it without asking the
			// service.
			FileInfo fi = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "\\Update\\Update.exe");
			if (fi.Exists) {
				Process.Start(new ProcessStartInfo(fi.FullName) { WorkingDirectory = fi.DirectoryName });
			} else {
				MessageBox.Show("更新程序丢失，您可以前往官方网站手动下载最新版本软件！", "更新提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		private delegate void ThreadDelegate();
	}
}
