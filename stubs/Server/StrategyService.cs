// 代替正式的交易策略服务（Strategy）：返回 strategys.xml 中的策略
using System.Collections.Generic;
using System.ServiceModel;
using ZALVETIA.Models;
using ZALVETIA.Strategy.Interface;

namespace ZALVETIA.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class StrategyService : IStrategy
    {
        private readonly DataFile<List<StrategyModel>> file;

        public StrategyService(string folder)
        {
            file = new DataFile<List<StrategyModel>>(folder, "strategys.xml");
        }

        public IList<StrategyModel> GetStrategys()
        {
            return file.Value;
        }

        public void Poll()
        {
            file.Read();
        }
    }
}
