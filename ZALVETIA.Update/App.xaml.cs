/*
 * The constructor hooks the dispatcher's unhandled-exception event, so an exception escaping on
 * the UI thread shows a fixed error message and is marked handled instead of ending the process.
 */
using System.Windows;
using System.Windows.Threading;

namespace ZALVETIA.Update
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("很抱歉，自动更新程序遇到了一些问题，该操作已终止!", "错误提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            e.Handled = true;
        }
    }
}
