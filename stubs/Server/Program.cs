// 代替正式的服务器：在 127.0.0.1 上提供更新检查、行情、财经日历、新闻、软件提示、交易策略服务和网站，
// 数据来自数据目录（第一个参数，缺省为 exe 旁的 data）中的文件
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace ZALVETIA.Server
{
    class Program
    {
        static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            Console.WriteLine("data: " + folder);

            CurrencyService currency = new CurrencyService(folder);
            CalendarService calendar = new CalendarService(folder);
            NewsService news = new NewsService(folder);
            NoticeService notice = new NoticeService(folder);
            StrategyService strategy = new StrategyService(folder);

            Open(new UpdateService(), typeof(ZALVETIA.Update.Interface.IUpdate), "8731/CheckUpdate");
            Open(currency, typeof(ZALVETIA.Currency.Interface.IPublisher), "8732/CurrencySubscriber");
            Open(calendar, typeof(CS.Calendar.Interface.IPublisher), "8733/CalendarSubscriber");
            Open(news, typeof(ZALVETIA.News.Interface.IPublisher), "8734/NewsSubscriber");
            Open(notice, typeof(CS.PushNews.Interface.IPublisher), "8735/NotifyNewsSubscriber");
            Open(strategy, typeof(ZALVETIA.Strategy.Interface.IStrategy), "8736/Strategy");
            HttpFiles.Start("http://127.0.0.1:8730/", Path.Combine(folder, "www"));
            Console.WriteLine("Press Ctrl+C to stop");

            // 轮询数据文件，有改动的重读并推送
            while (true)
            {
                Thread.Sleep(1000);
                try
                {
                    currency.Poll();
                    calendar.Poll();
                    news.Poll();
                    notice.Poll();
                    strategy.Poll();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private static void Open(object service, Type contract, string address)
        {
            address = "net.tcp://127.0.0.1:" + address;
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, new NetTcpBinding(SecurityMode.None) { ReceiveTimeout = TimeSpan.FromDays(1) }, address);
            host.Open();
            Console.WriteLine(address + " " + contract.FullName);
        }
    }
}
