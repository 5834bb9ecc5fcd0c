/*
 * Duplex contract for the quote service. GetCurrencys returns the current quotes, and a registered
 * client receives quotes through one-way Publish calls.
 */
using System.Collections.Generic;
using System.ServiceModel;
using ZALVETIA.Models.Currency;

namespace ZALVETIA.Currency.Interface
{
    /// <summary>
    /// 即时行情订阅服务（终结点 CurrencySubscriber）
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISubscriber))]
    public interface IPublisher
    {
        [OperationContract]
        void Regist();

        [OperationContract]
        void UnRegist();

        [OperationContract]
        IList<CurrencyPriceMsg> GetCurrencys();
    }

    /// <summary>
    /// 行情推送回调
    /// </summary>
    public interface ISubscriber
    {
        [OperationContract(IsOneWay = true)]
        void Publish(CurrencyPriceMsg msg);
    }
}
