/*
 * Shows each pushed notice as a tray balloon on the main window's icon unless NotifybarAlert is
 * off. The flag is read on the service's thread before anything is queued to the UI thread, and
 * the property can change it later.
 */
using System;
using System.ServiceModel;
using CS.PushNews.Interface;
using ZALVETIA.Models;

namespace ZALVETIA.Forex.Business
{
    /// <summary>
    /// 软件提示推送：托盘提醒打开时以气泡显示
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class NotifyNewsCallBack : ISubscriber
    {
        private MainWindow mainWindow;

        public NotifyNewsCallBack(MainWindow mainWindow, bool notifybarAlert)
        {
            this.mainWindow = mainWindow;
            this.NotifybarAlert = notifybarAlert;
        }

        /// <summary>
        /// 是否在托盘显示提醒
        /// </summary>
        public bool NotifybarAlert { get; set; }

        public void Publish(NoticeModel notice)
        {
            if (!NotifybarAlert)
            {
                return;
            }
            mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                mainWindow.NotifyIcon.BalloonTipTitle = "消息提示";
                mainWindow.NotifyIcon.BalloonTipText = notice.Notice;
                // The balloon is asked to stay for 3000 ms.
                mainWindow.NotifyIcon.ShowBalloonTip(3000);
            }));
        }
    }
}
