/*
 * Duplex contract for the rolling news service. HasPushedNews gives the news already pushed, and a
 * registered client gets later items through one-way Publish calls.
 */
using System.Collections.Generic;
using System.ServiceModel;
using ZALVETIA.Models;

namespace ZALVETIA.News.Interface
{
    /// <summary>
    /// 滚动播报订阅服务（终结点 NewsSubscriber）
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISubscriber))]
    public interface IPublisher
    {
        [OperationContract]
        void Regist();

        [OperationContract]
        void UnRegist();

        /// <summary>
        /// 已推送的新闻，先推送的在前
        /// </summary>
        [OperationContract]
        Queue<NewsModel> HasPushedNews();
    }

    /// <summary>
    /// 新闻推送回调
    /// </summary>
    public interface ISubscriber
    {
        [OperationContract(IsOneWay = true)]
        void Publish(NewsModel news);
    }
}
