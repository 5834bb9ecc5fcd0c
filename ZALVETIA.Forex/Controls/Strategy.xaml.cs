/*
 * Shows the trading strategies fetched from the strategy service. The constructor starts a
 * background thread that opens a channel from the "Strategy" endpoint configuration and calls it
 * once. The result is handed to the UI thread, which binds the list and swaps the waiting image
 * for the list view. Any failure leaves the waiting image in place.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZALVETIA.Models;
using ZALVETIA.Strategy.Interface;

namespace ZALVETIA.Forex.Controls
{
    /// <summary>
    /// 交易策略
    /// </summary>
    public partial class Strategy : UserControl
    {
        public Strategy()
        {
            InitializeComponent();
            // 服务调用会阻塞，放在后台线程
            new Thread(GetStrategys) { IsBackground = true, Priority = ThreadPriority.Normal }.Start();
        }

        private void GetStrategys()
        {
            ChannelFactory<IStrategy> channelFactory = null;
            try
            {
                channelFactory = new ChannelFactory<IStrategy>("Strategy");
                IList<StrategyModel> strategys = channelFactory.CreateChannel().GetStrategys();
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    listStrategy.ItemsSource = strategys;
                    gifWaiting.Visibility = Visibility.Collapsed;
                    svStrategy.Visibility = Visibility.Visible;
                }));
            }
            catch (Exception)
            {
                // 服务不可用时保留等待图标；在后台线程抛出会使整个程序退出
            }
            finally
            {
                if (channelFactory != null)
                {
                    // Abort is used instead of Close, so a factory left faulted by a failed call
                    // is torn down without throwing from finally.
                    channelFactory.Abort();
                }
            }
        }
    }
}
