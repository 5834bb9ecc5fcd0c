/*
 * Puts each pushed news item at the top of a News control's list. Pushes can arrive on any thread
 * and at the same time, so the insert is switched to the control's dispatcher.
 */
using System;
using System.ServiceModel;
using ZALVETIA.Models;
using ZALVETIA.News.Interface;

namespace ZALVETIA.Forex.Business
{
    /// <summary>
    /// 滚动播报推送：新闻插到最上面
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class NewsCallBack : ISubscriber
    {
        private Controls.News news;

        public NewsCallBack(Controls.News news)
        {
            this.news = news;
        }

        public void Publish(NewsModel item)
        {
            news.Dispatcher.BeginInvoke(new Action(() =>
            {
                // 释放后 ItemSource 为 null
                if (news.ItemSource != null)
                {
                    news.ItemSource.Insert(0, item);
                }
            }));
        }
    }
}
