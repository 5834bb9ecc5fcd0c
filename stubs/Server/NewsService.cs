// 代替正式的新闻服务（NewsSubscriber）：news.xml 中新出现的新闻（按 Id）推送出去，启动时已有的算作已推送
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZALVETIA.Models;
using ZALVETIA.News.Interface;

namespace ZALVETIA.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class NewsService : PushService<ISubscriber>, IPublisher
    {
        private readonly DataFile<List<NewsModel>> file;
        private readonly HashSet<int> known = new HashSet<int>();
        private readonly Queue<NewsModel> pushed = new Queue<NewsModel>();

        public NewsService(string folder)
        {
            file = new DataFile<List<NewsModel>>(folder, "news.xml");
            TakeNew();
        }

        public Queue<NewsModel> HasPushedNews()
        {
            lock (pushed)
            {
                return new Queue<NewsModel>(pushed);
            }
        }

        public void Poll()
        {
            if (file.Read())
            {
                foreach (NewsModel news in TakeNew())
                {
                    Publish(s => s.Publish(news));
                }
            }
        }

        /// <summary>
        /// 文件中新出现的新闻，按显示时间先后记入已推送
        /// </summary>
        private List<NewsModel> TakeNew()
        {
            List<NewsModel> fresh = file.Value.Where(n => known.Add(n.Id)).OrderBy(n => n.ShowTime).ToList();
            lock (pushed)
            {
                fresh.ForEach(pushed.Enqueue);
            }
            return fresh;
        }
    }
}
