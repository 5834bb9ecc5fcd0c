/*
 * Loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace ZALVETIA.Forex.Controls
{
    /// <summary>
    /// 加载数据时的等待动画
    /// </summary>
    public partial class LoadingWait : UserControl
    {
        public LoadingWait()
        {
            InitializeComponent();
        }
    }
}
