/*
 * Plain request-reply contract with a single operation that returns the list of strategies.
 */
using System.Collections.Generic;
using System.ServiceModel;
using ZALVETIA.Models;

namespace ZALVETIA.Strategy.Interface
{
    /// <summary>
    /// 交易策略服务（终结点 Strategy）
    /// </summary>
    [ServiceContract]
    public interface IStrategy
    {
        [OperationContract]
        IList<StrategyModel> GetStrategys();
    }
}
