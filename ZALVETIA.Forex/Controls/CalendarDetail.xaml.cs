/*
 * Window showing one calendar item's detail. The detail is fetched by ID through an already open
 * calendar channel, so the constructor blocks until the service answers.
 */
using System.Windows;
using CS.Calendar.Interface;

namespace ZALVETIA.Forex.Controls
{
    /// <summary>
    /// 指标详细
    /// </summary>
    public partial class CalendarDetail : Window
    {
        /// <param name="id">指标ID</param>
        /// <param name="proxy">财经日历控件已打开的通道</param>
        public CalendarDetail(int id, IPublisher proxy)
        {
            InitializeComponent();
            DataContext = proxy.GetCalendarDetail(id);
        }
    }
}
