/*
 * Options dialog. Its two check boxes load the saved tray settings from SQLite when it opens. Save
 * writes both back and sets DialogResult to true, which closes a window shown with ShowDialog.
 */
using System.Windows;
using ZALVETIA.Forex.Business;

namespace ZALVETIA.Forex {
	/// <summary>
	/// 选项页：最小化到托盘、托盘消息提醒
	/// </summary>
	public partial class Options : Window {
		private SQLiteHelper dbhelper = new SQLiteHelper();

		public Options() {
			InitializeComponent();
			chkCloseToNotifybar.IsChecked = dbhelper.CheckCloseToNotifybar();
			chkNotifybarAlert.IsChecked = dbhelper.CheckNotifybarAlert();
		}

		private void Save_Click(object sender, RoutedEventArgs e) {
			dbhelper.SaveCloseToNotifybar(chkCloseToNotifybar.IsChecked);
			dbhelper.SaveNotifybarAlert(chkNotifybarAlert.IsChecked);
			DialogResult = true;
		}
	}
}
