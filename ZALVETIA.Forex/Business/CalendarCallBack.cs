/*
 * Receives calendar pushes and mirrors them into the rows of a Calendar control.
 * AppendToItemsSource builds the rows from a day's messages and ticks each row whose ID already
 * has a reminder in the local SQLite store. Publish later finds a row by ID and overwrites only
 * its published value and the published values of matching child items. WCF may call Publish on
 * any thread and several times at once, so each change Publish makes is moved onto the control's
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using CS.Calendar.Interface;
using ZALVETIA.Forex.Models;
using ZALVETIA.Models.Calendar;

namespace ZALVETIA.Forex.Business
{
    /// <summary>
    /// 财经日历推送：更新对应指标的公布值
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CalendarCallBack : ISubscriber
    {
        private Controls.Calendar calendar;
        private SQLiteHelper sqliteHelp = new SQLiteHelper();

        public CalendarCallBack(Controls.Calendar calendar)
        {
            this.calendar = calendar;
        }

        public void Publish(CalendarCPIMsg msg)
        {
            // BeginInvoke queues the update and returns at once, so the one-way push never waits
            // for the UI thread; queued updates run one by one on that thread.
            calendar.Dispatcher.BeginInvoke(new Action(() =>
            {
                // 释放后 ItemsSource 为 null
                if (calendar.ItemsSource == null)
                {
                    return;
                }
                // A push whose ID matches no row in the list is dropped.
                CalendarCPIModel model = calendar.ItemsSource.FirstOrDefault(x => x.ID == msg.ID);
                if (model == null)
                {
                    return;
                }
                model.PublishValue = msg.PublishValue;
                // Child items are matched by ID. A pushed child with no matching row, or a row
                // child missing from the push, is left unchanged.
                if (model.ChildCPIs != null && msg.ChildCPIs != null)
                {
                    foreach (CalendarChildCPIMsg childMsg in msg.ChildCPIs)
                    {
                        CalendarChildCPIModel child = model.ChildCPIs.FirstOrDefault(x => x.ID == childMsg.ID);
                        if (child != null)
                        {
                            child.PublishValue = childMsg.PublishValue;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 填充列表，已保存提醒的指标勾选提醒
        /// </summary>
        public void AppendToItemsSource(ObservableCollection<CalendarCPIModel> itemsSource, IList<CalendarCPIMsg> calendars)
        {
            foreach (CalendarCPIMsg msg in calendars)
            {
                itemsSource.Add(new CalendarCPIModel
                {
                    ID = msg.ID,
                    IsChecked = sqliteHelp.CheckHasCalendar(msg.ID),
                    Time = msg.Time,
                    Country = msg.Country,
                    CPIName = msg.CPIName,
                    Importance = msg.Importance,
                    BeforeValue = msg.BeforeValue,
                    CalculatedValue = msg.CalculatedValue,
                    PublishValue = msg.PublishValue,
                    WaveValue = msg.WaveValue,
                    Description = msg.Description,
                    ChildCPIs = msg.ChildCPIs == null ? null : new ObservableCollection<CalendarChildCPIModel>(msg.ChildCPIs.Select(x => new CalendarChildCPIModel
                    {
                        ID = x.ID,
                        CPIName = x.CPIName,
                        Importance = x.Importance,
                        BeforeValue = x.BeforeValue,
                        CalculatedValue = x.CalculatedValue,
                        PublishValue = x.PublishValue
                    }))
                });
            }
        }
    }
}
