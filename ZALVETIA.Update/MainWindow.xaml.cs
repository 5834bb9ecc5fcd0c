/*
 * Drives a one-window updater for a main program that lives in the parent of the updater's own
 * folder: ask a service whether a newer version exists, download a zip package, kill running
 * copies of the main program, then unpack the package over its folder. Window_Loaded blocks
 * closing and starts a background worker at CheckNewProduct, which calls the later steps in order
 * and reports progress by posting UI changes to the dispatcher. A failure that a step catches is
 * raised through CatchThreadException to ThrowThreadException, which reports it on the UI thread,
 * and the worker then aborts itself. The canClose flag decides whether OnClosing lets the window
 * close.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZALVETIA.Update
{
    /// <summary>
    /// 工作流程
    /// 1、检测是否有比本地更新的版本
    /// 2、检测下载该版本
    /// 3、退出本地软件，并关闭
    /// 4、更新代码
    /// 5、重新开启软件，提示更新成功
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 下面这一块是禁用关闭按钮
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="revert"></param>
        /// <returns></returns>
        [DllImport("user32", SetLastError = true, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, int revert);
        /// <summary>
        /// EnableMenuItem applies the state flags in its third argument to the menu item picked out
        /// by the second; with MF_BYCOMMAND that item is a command ID such as SC_CLOSE.
        /// </summary>
        [DllImport("user32", SetLastError = true, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern int EnableMenuItem(IntPtr hmenu, int ideEnableItem, int enable);
        private const int SC_CLOSE = 0xf060;
        /// <summary>
        /// MF_BYCOMMAND is zero, the same value as the enabled state, so ExitEnabled passing it
        /// alone as the third argument re-enables Close, while MF_DISABLED in ExitDisabled
        /// implicitly uses by-command lookup.
        /// </summary>
        private const int MF_BYCOMMAND = 0;
        private const int MF_DISABLED = 0x2;

        #region 异常开启新线程处理方法

        //1、定义异常处理委托
        private delegate void CatchThreadExceptionHandler(string message);
        //2、定义事件CatchThreadException
        private event CatchThreadExceptionHandler CatchThreadException;
        //3、定义开启的事件方法，该方法将会在另外一个线程中使用
        protected virtual void OnChildThreadException(string message)
        {
            // Copying the delegate to a local before the null test means a concurrent unsubscribe
            // cannot turn it null between the check and the call; with no subscriber the message
            // is dropped.
            CatchThreadExceptionHandler handler = CatchThreadException;
            if (handler != null)
            {
                handler(message);
            }
        }
        //4、将子线程抛出的异常打印到文本框
        private void ThrowThreadException(string message)
        {
            // Called on the worker thread; BeginInvoke queues the report at Send priority and
            // returns at once, so the worker goes on to abort itself without waiting for the
            // message box. Re-enabling the cancel button and Close is what lets the user leave
            // after a failure.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(
                delegate
                {
                    LogHelper.Log(message);

                    MessageBox.Show(message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    tbProgress.Visibility = Visibility.Visible;
                    tbProgress.Text = "对不起，更新程序出错，您可以前往我们的网站下载最新版本的安装包进行更新!";
                    tbProgress.Foreground = new SolidColorBrush(Color.FromRgb(0xA3, 0x15, 0x15));

                    gifSearch.Visibility = Visibility.Hidden;
                    tbSearch.FontWeight = FontWeights.Normal;
                    btnCancel.IsEnabled = true;

                    ExitEnabled();
                }));
        }

        #endregion

        #region 构造函数

        public MainWindow()
        {
            InitializeComponent();
            this.Width = 526;
            this.Height = 272;
            this.ResizeMode = System.Windows.ResizeMode.CanMinimize;
            tbSpeed.Visibility = Visibility.Hidden;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // 记录日志
            LogHelper.Log(string.Format("-------------------启动财经日历软件更新程序 by:{0}-------------------", DateTime.Now));
        }
        #endregion

        /// <summary>
        /// Read by OnClosing; written only by ExitEnabled, ExitDisabled and Window_Loaded, which
        /// all run on the UI thread, so the worker never touches it directly.
        /// </summary>
        bool canClose = false;

        #region UI事件
        /// <summary>
        /// 窗体载入时检测是否有新产品发布
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.canClose = false;
            btnCancel.IsEnabled = false;
            // By Loaded the window already has a native handle, so the system-menu call in
            // ExitDisabled takes effect instead of being skipped on a zero handle.
            ExitDisabled();

            //重置事件2012-11-19
            CatchThreadException = null;
            // Clearing the event just before subscribing leaves exactly one handler even if Loaded
            // fires again, so each error is reported once.
            this.CatchThreadException += new CatchThreadExceptionHandler(ThrowThreadException);

            Thread thread = new Thread(new ThreadStart(CheckNewProduct));
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Normal;
            thread.Start();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The cancel button is enabled only after the run has failed, found no update, or
            // finished installing.
            Application.Current.Shutdown();
        }
        #endregion

        //启用强制关闭
        private void ExitEnabled()
        {
            this.canClose = true;
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd != IntPtr.Zero)
            {
                EnableMenuItem(GetSystemMenu(hwnd, 0), SC_CLOSE, MF_BYCOMMAND);
            }
        }
        //禁用强制关闭
        private void ExitDisabled()
        {
            this.canClose = false;
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd != IntPtr.Zero)
            {
                EnableMenuItem(GetSystemMenu(hwnd, 0), SC_CLOSE, MF_DISABLED);
            }
        }
        /// <summary>
        /// 屏蔽强制关闭功能
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // While canClose is false the close request is cancelled, so the window cannot be
            // closed in the middle of a check, download or install.
            if (this.canClose)
            {
                base.OnClosing(e);
            }
            else
            {
                e.Cancel = true;
            }
        }

        #region Change UI

        private void ChangeUIHasNoNewProduct()
        {
            // Unlike the other UI updates this one uses Invoke, so the worker blocks until the
            // dispatcher reaches SystemIdle priority and runs the delegate; it is the worker's
            // last step when no update is found.
            this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new Action(
                delegate
                {
                    tbProgress.Visibility = Visibility.Visible;
                    tbProgress.Text = "您的软件已经是最新的版本，暂时不需要更新!";
                    tbProgress.Foreground = new SolidColorBrush(Color.FromRgb(0xA3, 0x15, 0x15));

                    gifSearch.Visibility = Visibility.Hidden;
                    tbSearch.FontWeight = FontWeights.Normal;
                    btnCancel.IsEnabled = true;

                    this.ExitEnabled();
                }));
        }

        private void ChangeUIHasNewProduct()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(
                delegate
                {
                    gifSearch.Visibility = Visibility.Hidden;
                    tbSearch.FontWeight = FontWeights.Normal;

                    gifDownload.Visibility = Visibility.Visible;
                    tbDownload.FontWeight = FontWeights.Bold;
                }));
        }

        private void ChangeUIDownloading(long downLength, long contentLength)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(
                delegate
                {
                    // Percentage of bytes received over the size the server reported: 51200 of
                    // 204800 bytes gives 0.25 * 100 = 25, shown with no decimals and used directly
                    // as the progress bar value.
                    double progress = Convert.ToDouble(downLength) / Convert.ToDouble(contentLength) * 100;
                    tbProgress.Visibility = Visibility.Visible;
                    tbProgress.Text = string.Format("{0}% 完成", progress.ToString("0"));

                    pbProgress.Visibility = Visibility.Visible;
                    pbProgress.Value = progress;
                    tbSpeed.Visibility = Visibility.Visible;
                    // Integer division truncates to whole kilobytes, so 1500 bytes of 204800 shows
                    // as 1kb / 200kb.
                    tbSpeed.Text = string.Format("{0}kb / {1}kb", downLength / 1024, contentLength / 1024);
                }));
        }

        private void ChangeUIInstalling()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(
                delegate
                {
                    gifDownload.Visibility = Visibility.Hidden;
                    tbDownload.FontWeight = FontWeights.Normal;

                    gifInstall.Visibility = Visibility.Visible;
                    tbInstall.FontWeight = FontWeights.Bold;

                    tbProgress.Visibility = Visibility.Hidden;
                    pbProgress.Visibility = Visibility.Hidden;
                    tbSpeed.Visibility = Visibility.Hidden;
                }));
        }

        private void ChangeUIInstalled()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(
                delegate
                {
                    gifInstall.Visibility = Visibility.Hidden;
                    tbInstall.FontWeight = FontWeights.Normal;

                    tbProgress.Visibility = Visibility.Visible;
                    tbProgress.Text = "您的软件已经更新完成，请重新运行程序!";
                    tbProgress.Foreground = new SolidColorBrush(Color.FromRgb(0xA3, 0x15, 0x15));

                    btnCancel.IsEnabled = true;
                    this.ExitEnabled();
                }));
        }

        #endregion

        /// <summary>
        /// 软件更新类部分
        /// </summary>

        //1、检测是否有新产品发布
        private void CheckNewProduct()
        {
            LogHelper.Log("开始检查软件更新：No.2-->");
            bool hasNewProduct = false;
            string mainSoftDir = string.Empty;
            string mainSoftName = string.Empty;
            string mainSoftFile = string.Empty;
            string mainSoftVersion = string.Empty;

            try
            {
                mainSoftName = ConfigurationManager.AppSettings["MainSoft"];
                // The main program is looked up in the parent of the folder holding this updater,
                // the same folder the package is later unpacked into.
                mainSoftDir = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;

                mainSoftFile = mainSoftDir + "\\" + mainSoftName;
                StringBuilder mainInfo = new StringBuilder();
                mainInfo.AppendLine("主程序名：" + mainSoftName);
                mainInfo.AppendLine("主程序目录：" + mainSoftDir);
                mainInfo.AppendLine("主程序路径：" + mainSoftFile);

                // 2012-11-20 更新为主程序文件的版本
                if (System.IO.File.Exists(mainSoftFile))
                {
                    // The version sent to the service is the main program's file version; if that
                    // file does not exist, mainSoftVersion keeps its initial value and is sent as
                    // it is.
                    mainSoftVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(mainSoftFile).FileVersion;
                    mainInfo.AppendLine("主程序版本号：" + mainSoftVersion);
                }
                LogHelper.Log(mainInfo.ToString()); 
            }
            catch (Exception ex)
            {
                OnChildThreadException(ex.ToString());
                // Aborting ends the worker here, after the error has been queued for display, so
                // no later step runs with missing settings.
                Thread.CurrentThread.Abort();
            }

            System.ServiceModel.ChannelFactory<Interface.IUpdate> factory = null;
            try
            {
                // Endpoint, binding and address come from the client configuration entry named
                // CheckUpdate; the service decides from the version string whether an update
                // exists.
                factory = new System.ServiceModel.ChannelFactory<Interface.IUpdate>("CheckUpdate");
                Interface.IUpdate instance = factory.CreateChannel();
                hasNewProduct = instance.CheckNewProduct(mainSoftVersion);
                LogHelper.Log("检测是否有新版本发布，检测结果：" + hasNewProduct);
            }
            catch (Exception ex)
            {
                OnChildThreadException(ex.ToString());
                Thread.CurrentThread.Abort();
            }
            finally
            {
                if (factory != null)
                {
                    // The factory is torn down with Abort on every path, including success, once
                    // the single call has returned its answer.
                    factory.Abort();
                }
            }

            //安装新产品
            if (hasNewProduct)
            {
                // The order is fixed: the package is fully downloaded while the main program may
                // still be running, then its processes are killed so their files can be replaced,
                // then the package is unpacked. Each step that catches a failure aborts the
                // worker, so the steps after it do not run.
                ChangeUIHasNewProduct();
                //下载产品
                DownloadNewProduct();
                //关闭已安装的软件
                CloseMainSoft();
                //安装新产品
                InstallNewProduct();
            }
            else
            {
                //显示UI提示
                ChangeUIHasNoNewProduct();
            }
        }
        //2、下载新产品
        private void DownloadNewProduct()
        {
            LogHelper.Log("开始下载新版软件：No.3-->");
            Stream stream = null;
            Stream localFile = null;
            HttpWebResponse myHttpWebResponse = null;
            try
            {
                long contentLength = 0, downLength = 0;

                // 优先读取软件更新地址
                string updateUrl = ConfigurationManager.AppSettings["UpdateUrl"];
                StringBuilder log = new StringBuilder();
                log.AppendLine("软件下载地址：" + updateUrl);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(updateUrl);
                myHttpWebResponse = (HttpWebResponse)request.GetResponse();
                contentLength = myHttpWebResponse.ContentLength;

                //显示初始的UI
                ChangeUIDownloading(0, contentLength);

                log.AppendLine("更新包大小：" + contentLength);
                stream = myHttpWebResponse.GetResponseStream();
                // FileMode.Create truncates any soft.zip left by an earlier run, and
                // FileShare.None keeps other processes from opening it during the write.
                localFile = new FileStream(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "soft.zip"), FileMode.Create, FileAccess.Write, FileShare.None);

                log.AppendLine("检测到新版软件，并开始下载，下载文件为：soft.zip");
                LogHelper.Log(log.ToString()); 

                int bytesRead = 0;
                int bufferSize = 1024 * 10;
                byte[] buffer = new byte[bufferSize];
                // Read returns up to 10240 bytes per call and 0 at the end of the body, which ends
                // the loop.
                while ((bytesRead = stream.Read(buffer, 0, bufferSize)) > 0)
                {
                    // The 200 ms pause on each chunk limits the download to at most five
                    // 10240-byte chunks a second, about 50 KB/s, and paces the progress updates
                    // posted below.
                    Thread.Sleep(200);
                    downLength += bytesRead;
                    localFile.Write(buffer, 0, bytesRead);

                    this.ChangeUIDownloading(downLength, contentLength);
                }
            }
            catch (Exception ex)
            {
                OnChildThreadException(ex.ToString());
                Thread.CurrentThread.Abort();
            }
            finally
            {
                if (localFile != null) localFile.Close();
                if (stream != null) stream.Close();
                if (myHttpWebResponse != null) myHttpWebResponse.Close();
            }
        }
        //3、安装新下载的软件
        void InstallNewProduct()
        {
            ChangeUIInstalling();
            // Kill in CloseMainSoft does not wait for the processes to exit; this one-second pause
            // runs between it and the first file being overwritten.
            Thread.Sleep(1000);

            try
            {
                System.IO.FileInfo tempSoft = new System.IO.FileInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "soft.zip"));

                // 开始更新软件
                LogHelper.Log("开始安装新版程序，解压包：" + tempSoft.FullName);
                // soft.zip sits in the updater's folder, so its directory's parent is the main
                // program's folder and the archive's paths are taken relative to it.
                UnZip(tempSoft.FullName, tempSoft.Directory.Parent.FullName);
            }
            catch (Exception ex)
            {
                OnChildThreadException(ex.ToString());
                Thread.CurrentThread.Abort();
            }

            Thread.Sleep(1000);
            // Reached only when UnZip did not throw, since the catch above aborts the worker.
            ChangeUIInstalled();
        }

        //UnZip新软件
        void UnZip(string fileToUnZip, string unZipDestinationDirectory)
        {
            unZipDestinationDirectory = System.IO.Path.GetFullPath(unZipDestinationDirectory);
            // The trailing separator makes the prefix test below exact: without it, a destination
            // of C:\App would also accept a resolved path under C:\AppData.
            if (!unZipDestinationDirectory.EndsWith("\\")) { unZipDestinationDirectory += "\\"; }
            ICSharpCode.SharpZipLib.Zip.ZipEntry curEntry;
            using (ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(System.IO.File.OpenRead(fileToUnZip)))
            {
                while ((curEntry = zipInputStream.GetNextEntry()) != null)
                {
                    if (curEntry.Name != String.Empty)
                    {
                        string fileToCreate = System.IO.Path.GetFullPath(unZipDestinationDirectory + curEntry.Name);
                        // GetFullPath resolves any .. segments in the entry name first, so an
                        // entry such as ..\x.dll resolves outside the destination, fails this
                        // case-insensitive prefix check and is skipped.
                        if (!fileToCreate.StartsWith(unZipDestinationDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            LogHelper.Log("跳过目标目录之外的文件：" + curEntry.Name);
                            continue;
                        }
                        // Parent folders are created for every entry; when a directory entry's
                        // name ends in a separator, its resolved path's directory part is the
                        // folder itself, so this call creates it.
                        if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileToCreate)))
                        {
                            LogHelper.Log("创建文件夹：" + System.IO.Path.GetDirectoryName(fileToCreate));
                            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileToCreate));
                        }
                        if (curEntry.IsDirectory == false) //文件夹要单建，不然不能识别空文件夹
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            // File.Create replaces an existing file of the same name, which is how
                            // the installed program's files get overwritten.
                            using (System.IO.FileStream streamWriter = System.IO.File.Create(fileToCreate))
                            {
                                LogHelper.Log("更新文件程序：" + fileToCreate);
                                while (true)
                                {
                                    // Read on the zip stream returns decompressed bytes of the
                                    // current entry only, and 0 at its end, so each file receives
                                    // exactly its own content.
                                    size = zipInputStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                        break; //解析完成退出循环
                                }
                                streamWriter.Close();
                            }
                        }
                    }
                }
                zipInputStream.Close();
            }
            LogHelper.Log("更序安装结束！");
        }

        private void CloseMainSoft()
        {
            LogHelper.Log("开始关闭主程序：No.4-->");
            string mainSoft = ConfigurationManager.AppSettings["MainSoft"];
            string updateDir = AppDomain.CurrentDomain.BaseDirectory;
            System.IO.DirectoryInfo updateInfo = new System.IO.DirectoryInfo(updateDir);

            StringBuilder log = new StringBuilder();
            log.AppendLine("更新程序所在目录：" + updateInfo.FullName);

            // The updater must run from a folder named Update, in any letter case; otherwise the
            // run is reported as failed and the worker aborts, so nothing is killed or unpacked.
            if (!updateInfo.Name.ToLower().Equals("update"))
            {
                log.AppendLine("检测到更新程序不在Update文件夹下。");
                LogHelper.Log(log.ToString());
                // 提示出错并终止更新，不再安装
                OnChildThreadException("对不起，更新程序无法脱离主程序目录运行!");
                Thread.CurrentThread.Abort();
            }
            else
            {
                string mainEntry = System.IO.Path.Combine(updateInfo.Parent.FullName, mainSoft);
                string mainSoftName = System.IO.Path.GetFileNameWithoutExtension(mainEntry);

                // GetProcessesByName matches on the process name without extension, which is why
                // the extension is stripped from the configured file name.
                System.Diagnostics.Process[] ps = Process.GetProcessesByName(mainSoftName);
                foreach (Process p in ps)
                {
                    // Only processes started from exactly this path are killed; the comparison is
                    // ordinal and case-sensitive, so a same-named program in another folder keeps
                    // running.
                    if (p.MainModule.FileName == mainEntry)
                    {
                        p.Kill();
                    }
                }
                log.AppendLine("获取主程序所在目录：" + mainEntry);
                log.AppendLine("终止主程序进程。");
            }
            LogHelper.Log(log.ToString());
        }
    }
}
