/*
 * Duplex contract for software notices. It has no query, only Regist and UnRegist, and notices
 * reach the client through one-way Publish calls.
 */
using System.ServiceModel;
using ZALVETIA.Models;

namespace CS.PushNews.Interface
{
    /// <summary>
    /// 软件提示订阅服务（终结点 NotifyNewsSubscriber）
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISubscriber))]
    public interface IPublisher
    {
        [OperationContract]
        void Regist();

        [OperationContract]
        void UnRegist();
    }

    /// <summary>
    /// 提示信息推送回调
    /// </summary>
    public interface ISubscriber
    {
        [OperationContract(IsOneWay = true)]
        void Publish(NoticeModel notice);
    }
}
