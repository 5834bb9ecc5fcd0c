/*
 * Loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace ZALVETIA.Update
{
    /// <summary>
    /// 每个步骤旁边的等待动画
    /// </summary>
    public partial class WaitingProgress : UserControl
    {
        public WaitingProgress()
        {
            InitializeComponent();
        }
    }
}
