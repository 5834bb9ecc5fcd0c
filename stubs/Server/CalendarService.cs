// 代替正式的财经日历服务（CalendarSubscriber）：数据来自 calendars.xml 和 calendardetails.xml（按数据 ID 存的详情），
// 公布值（或子项的公布值）有变时推送该条
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CS.Calendar.Interface;
using ZALVETIA.Models.Calendar;

namespace ZALVETIA.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class CalendarService : PushService<ISubscriber>, IPublisher
    {
        private readonly DataFile<List<CalendarCPIMsg>> calendars;
        private readonly DataFile<Dictionary<int, CalendarDetail>> details;

        public CalendarService(string folder)
        {
            calendars = new DataFile<List<CalendarCPIMsg>>(folder, "calendars.xml");
            details = new DataFile<Dictionary<int, CalendarDetail>>(folder, "calendardetails.xml");
        }

        public IList<CalendarCPIMsg> GetCalendars(DateTime date)
        {
            List<CalendarCPIMsg> day = calendars.Value.Where(m => m.Time.Date == date.Date).ToList();
            return day.Count > 0 ? day : null;
        }

        public CalendarDetail GetCalendarDetail(int id)
        {
            CalendarDetail detail;
            details.Value.TryGetValue(id, out detail);
            return detail;
        }

        public void Poll()
        {
            details.Read();
            List<CalendarCPIMsg> old = calendars.Value;
            if (!calendars.Read())
            {
                return;
            }
            foreach (CalendarCPIMsg msg in calendars.Value)
            {
                if (!old.Any(o => o.ID == msg.ID && Published(o) == Published(msg)))
                {
                    Publish(s => s.Publish(msg));
                }
            }
        }

        /// <summary>
        /// 本条及各子项的公布值
        /// </summary>
        private static string Published(CalendarCPIMsg m)
        {
            IEnumerable<CalendarChildCPIMsg> children = m.ChildCPIs ?? new List<CalendarChildCPIMsg>();
            return string.Join("|", new[] { m.PublishValue }.Concat(children.Select(c => c.PublishValue)));
        }
    }
}
