// 代替正式的软件提示服务（NotifyNewsSubscriber）：notices.xml 中新出现的提示（按 Id）推送出去
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CS.PushNews.Interface;
using ZALVETIA.Models;

namespace ZALVETIA.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class NoticeService : PushService<ISubscriber>, IPublisher
    {
        private readonly DataFile<List<NoticeModel>> file;
        private readonly HashSet<int> known;

        public NoticeService(string folder)
        {
            file = new DataFile<List<NoticeModel>>(folder, "notices.xml");
            known = new HashSet<int>(file.Value.Select(n => n.Id));
        }

        public void Poll()
        {
            if (file.Read())
            {
                foreach (NoticeModel notice in file.Value.Where(n => known.Add(n.Id)).ToList())
                {
                    Publish(s => s.Publish(notice));
                }
            }
        }
    }
}
