/*
 * A window whose browser control opens the given URL as soon as the window is built.
 */
using System.Windows;

namespace ZALVETIA.Forex.Controls
{
    /// <summary>
    /// 新闻详细页
    /// </summary>
    public partial class NetNewsDetail : Window
    {
        public NetNewsDetail(string url)
        {
            InitializeComponent();
            wbNews.Navigate(url);
        }
    }
}
