// 代替正式的即时行情服务（CurrencySubscriber）：报价来自 currencys.xml，文件改动后推送价格有变的货币对
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZALVETIA.Currency.Interface;
using ZALVETIA.Models.Currency;

namespace ZALVETIA.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class CurrencyService : PushService<ISubscriber>, IPublisher
    {
        private readonly DataFile<List<CurrencyPriceMsg>> file;

        public CurrencyService(string folder)
        {
            file = new DataFile<List<CurrencyPriceMsg>>(folder, "currencys.xml");
        }

        public IList<CurrencyPriceMsg> GetCurrencys()
        {
            return file.Value;
        }

        public void Poll()
        {
            List<CurrencyPriceMsg> old = file.Value;
            if (!file.Read())
            {
                return;
            }
            foreach (CurrencyPriceMsg msg in file.Value)
            {
                if (!old.Any(o => o.Code1 == msg.Code1 && o.Code2 == msg.Code2 && Prices(o).SequenceEqual(Prices(msg))))
                {
                    Publish(s => s.Publish(msg));
                }
            }
        }

        private static decimal[] Prices(CurrencyPriceMsg m)
        {
            return new[] { m.NewPrice, m.BuyPrice, m.SellPrice, m.YesterdayClosePrice, m.TodayOpenPrice, m.LowPrice, m.HighPrice, m.ChangeRate };
        }
    }
}
