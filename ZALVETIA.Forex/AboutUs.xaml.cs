/*
 * Opens an about window whose bindings read from a freshly created SysConfig instance.
 */
using System.Windows;
using ZALVETIA.Forex.Business;

namespace ZALVETIA.Forex {
	/// <summary>
	/// 关于我们：显示 SysConfig 的图标、名称版本、版权和授权
	/// </summary>
	public partial class AboutUs : Window {
		public AboutUs() {
			InitializeComponent();
			DataContext = new SysConfig();
		}
	}
}
