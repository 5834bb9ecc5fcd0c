/*
 * Duplex contract for the calendar service. A registered client receives one-way Publish calls
 * carrying an item's new published values, and can fetch a day's items or one item's detail.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ZALVETIA.Models.Calendar;

namespace CS.Calendar.Interface
{
    /// <summary>
    /// 财经日历订阅服务（终结点 CalendarSubscriber）
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISubscriber))]
    public interface IPublisher
    {
        [OperationContract]
        void Regist();

        [OperationContract]
        void UnRegist();

        /// <summary>
        /// 当天的数据，没有数据时返回 null
        /// </summary>
        [OperationContract]
        IList<CalendarCPIMsg> GetCalendars(DateTime date);

        [OperationContract]
        CalendarDetail GetCalendarDetail(int id);
    }

    /// <summary>
    /// 公布值推送回调
    /// </summary>
    public interface ISubscriber
    {
        /// <summary>
        /// One-way, so the service does not wait for the client to handle the push.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Publish(CalendarCPIMsg msg);
    }
}
