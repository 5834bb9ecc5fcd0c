/*
 * A WPF control lists calendar entries for one weekday of the current week, fetched from a duplex
 * WCF service whose pushes reach a CalendarCallBack. Loading the control and each weekday click
 * start a background thread that unregisters, shows the waiting image, fetches the chosen date's
 * entries and marshals the result to the UI thread through the Dispatcher. Only a fetch for today
 * re-registers for pushes and shows the grid's first column. Checkbox clicks add or remove entries
 * in a local SQLite store. Dispose stops the thread, unsubscribes and aborts the channel factory,
 * and the disposed flag stops queued UI work from touching the control afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using CS.Calendar.Interface;
using ZALVETIA.Forex.Business;
using ZALVETIA.Forex.Models;
using ZALVETIA.Models.Calendar;
using System.ServiceModel;
using System.Security.AccessControl;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.ServiceModel.Channels;

namespace ZALVETIA.Forex.Controls
{
    /// <summary>
    /// Interaction logic for Calendar.xaml
    /// </summary>
    public partial class Calendar : UserControl, IDisposable
    {
        /// <summary>
        /// Set only at the end of Dispose; the fetch thread reads it inside dispatched actions and
        /// in its catch block to decide whether the control may still be touched.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Bound to the grid in the constructor, cleared before each fetch and set to null on
        /// disposal.
        /// </summary>
        public ObservableCollection<CalendarCPIModel> ItemsSource { get; set; }
        /// <summary>
        /// The date last requested; assigned right after the fetch thread for it starts.
        /// </summary>
        private DateTime calDate;

        /// <summary>
        /// Handed to the InstanceContext so service pushes arrive on it; it also appends fetched
        /// entries to ItemsSource.
        /// </summary>
        private CalendarCallBack callback;

        /// <summary>
        /// Built from the endpoint configuration named "CalendarSubscriber"; its channel is the
        /// proxy used for every service call here.
        /// </summary>
        private DuplexChannelFactory<IPublisher> channelFactory;
        IPublisher pushProxy;
        /// <summary>
        /// The single fetch thread; a weekday click aborts it and replaces it.
        /// </summary>
        Thread threadRegist;

        private SQLiteHelper sqliteHelp;

        /// <summary>
        /// The grid must exist before it is bound, and the callback before the factory because the
        /// InstanceContext wraps it.
        /// </summary>
        public Calendar()
        {
            InitializeComponent();
            callback = new CalendarCallBack(this);

            ItemsSource = new ObservableCollection<CalendarCPIModel>();
            this.datagrid.ItemsSource = ItemsSource;
            channelFactory = new DuplexChannelFactory<IPublisher>(new InstanceContext(callback), "CalendarSubscriber");
            pushProxy = channelFactory.CreateChannel();
            sqliteHelp = new SQLiteHelper();
        }

        /// <summary>
        /// Passing false leaves the managed members alone during finalization; only the flag is
        /// set.
        /// </summary>
        ~Calendar()
        {
            //必须为false
            Dispose(false);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so the test passes Monday to
            // Saturday; on Wednesday (3) the canvas "cvs_xq3" is highlighted, and on Sunday none
            // is.
            int dayofweek = (int)DateTime.Now.DayOfWeek;
            if (dayofweek > 0 && dayofweek < 7)
            {
                SetActiveWeek("cvs_xq" + dayofweek);
            }

            threadRegist = new Thread(RegistSubscriber);
            threadRegist.Priority = ThreadPriority.Normal;
            threadRegist.IsBackground = true;
            // The start time is passed boxed as an object and converted back inside
            // RegistSubscriber.
            threadRegist.Start(DateTime.Now);

            calDate = DateTime.Now;
        }

        private void RegistSubscriber(object objtime)
        {
            try
            {
                // Unsubscribing first stops pushes for the previous selection before the list is
                // cleared.
                pushProxy.UnRegist();
                // Invoke blocks this thread until the UI work has run; the check skips it if
                // Dispose ran in the meantime.
                Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(() =>
                    {
                        if (!disposed)
                        {
                            ItemsSource.Clear();
                            ShowWaiting();
                        }
                    }));
                DateTime dtnow = DateTime.Now;
                DateTime dtime = Convert.ToDateTime(objtime);
                IList<CalendarCPIMsg> calendars = pushProxy.GetCalendars(dtime); //获取当前数据
                // Dates are compared as short date strings, so any time on today's date counts as
                // today; a click on another weekday takes the else branch, hides the first column
                // and does not subscribe.
                if (dtnow.ToShortDateString().Equals(dtime.ToShortDateString()))
                {
                    if (calendars != null)
                    {
                        // Only for today is the service asked to push further updates to the
                        // callback.
                        pushProxy.Regist();
                        Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            if (!disposed)
                            {
                                datagrid.Columns[0].Visibility = Visibility.Visible;
                                ShowDataGrid();
                                callback.AppendToItemsSource(this.ItemsSource, calendars);
                            }
                        }));
                    }
                    else
                    {
                        // A null result means nothing could be loaded, so the warning text
                        // replaces the waiting image.
                        Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            ShowWarning();
                        }));
                    }

                }
                else
                {
                    if (calendars != null)
                    {
                        Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            if (calendars != null)
                            {
                                datagrid.Columns[0].Visibility = Visibility.Collapsed;
                                ShowDataGrid();
                                callback.AppendToItemsSource(this.ItemsSource, calendars);
                            }
                            else
                            {
                                ShowWarning();
                            }
                        }));
                    }
                    else
                    {
                        Dispatcher.Invoke(DispatcherPriority.SystemIdle, (Action)(() =>
                        {
                            ShowWarning();
                        }));
                    }
                }
            }
            catch (Exception)
            {
                // Once disposed, the channel is aborted and calls fail. Any failure, such as an
                // unreachable service, ends the thread without surfacing the error: rethrown on
                // this thread it would end the whole program. The control keeps what it shows.
                if (disposed)
                {
                    Thread.CurrentThread.Abort();
                }
            }
        }

        #region Show UI
        /// <summary>
        /// Each of the three helpers leaves exactly one of grid, warning text and waiting image
        /// visible.
        /// </summary>
        private void ShowWaiting()
        {
            datagrid.Visibility = Visibility.Collapsed;
            txtwarning.Visibility = Visibility.Collapsed;
            gifwaiting.Visibility = Visibility.Visible;
        }
        private void ShowDataGrid()
        {
            datagrid.Visibility = Visibility.Visible;
            txtwarning.Visibility = Visibility.Collapsed;
            gifwaiting.Visibility = Visibility.Collapsed;
        }
        private void ShowWarning()
        {
            datagrid.Visibility = Visibility.Collapsed;
            gifwaiting.Visibility = Visibility.Collapsed;
            txtwarning.Visibility = Visibility.Visible;
        }
        #endregion

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Canvas canvasSender = (Canvas)sender;
            // A canvas tagged "Active" is the current weekday, so clicking it again starts no new
            // fetch.
            if (canvasSender.Tag == null || !canvasSender.Tag.Equals("Active"))
            {
                Visual objVisual = null;
                string objCanvasName = string.Empty;

                // Every direct child canvas of main_cvs except the clicked one is reset to the
                // inactive look.
                int ChildCount = VisualTreeHelper.GetChildrenCount(main_cvs);
                for (int i = 0; i < ChildCount; i++)
                {
                    objVisual = (Visual)VisualTreeHelper.GetChild(main_cvs, i);
                    if (objVisual != null && objVisual is Canvas)
                    {
                        objCanvasName = ((Canvas)objVisual).Name;
                        if (objCanvasName != canvasSender.Name)
                        {
                            ClearActiveWeek(objCanvasName);
                        }
                    }
                }
                SetActiveWeek(canvasSender.Name);


                // The last character of the canvas name is the weekday digit: on Wednesday (3),
                // clicking "cvs_xq5" gives now plus 2 days, Friday; on Sunday (0), "cvs_xq1" gives
                // tomorrow.
                int dayofweek = Convert.ToInt32(canvasSender.Name.Substring(canvasSender.Name.Length - 1));
                DateTime dt = DateTime.Now.AddDays(dayofweek - (int)DateTime.Now.DayOfWeek);
                // Aborting the running fetch ends it inside its try, so only one thread at a time
                // clears and refills ItemsSource.
                threadRegist.Abort();
                threadRegist = new Thread(RegistSubscriber);
                threadRegist.Priority = ThreadPriority.Normal;
                threadRegist.IsBackground = true;
                threadRegist.Start(dt);
                calDate = dt;
            }
        }

        private void datagrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dataGridSender = (DataGrid)sender;
            // Resetting the selection to -1 keeps rows from staying highlighted; the list box
            // handler below does the same.
            dataGridSender.SelectedIndex = -1;
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listboxSender = (ListBox)sender;
            listboxSender.SelectedIndex = -1;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hypSender = (Hyperlink)sender;
            // The tag holds the entry ID; the modal detail window reuses this control's proxy
            // rather than opening its own channel.
            int fullDataId = Convert.ToInt32(hypSender.Tag);
            CalendarDetail detailFrm = new CalendarDetail(fullDataId, pushProxy);//传入当前注册的pushProxy
            detailFrm.ShowDialog();
        }

        private void SetActiveWeek(string name)
        {
            Canvas objCanvas = (Canvas)this.main_cvs.FindName(name);
            // Each weekday canvas must hold a Path as child 0 and a TextBlock as child 1, or these
            // casts throw; ClearActiveWeek relies on the same layout.
            Path objPath = (Path)VisualTreeHelper.GetChild(objCanvas, 0);
            TextBlock objTextBlock = (TextBlock)VisualTreeHelper.GetChild(objCanvas, 1);
            LinearGradientBrush linGrBrush = new LinearGradientBrush();
            linGrBrush.StartPoint = new Point(0.5, 0);
            linGrBrush.EndPoint = new Point(0.5, 1);
            linGrBrush.GradientStops.Add(new GradientStop(Color.FromRgb(173, 239, 253), 0));
            linGrBrush.GradientStops.Add(new GradientStop(Color.FromRgb(86, 188, 211), 1));
            objTextBlock.Foreground = Brushes.White;
            objPath.Fill = linGrBrush;
            // This tag is what Canvas_MouseDown reads to ignore clicks on the current day.
            objCanvas.Tag = "Active";
        }
        private void ClearActiveWeek(string name)
        {
            Canvas objCanvas = (Canvas)this.main_cvs.FindName(name);
            Path objPath = (Path)VisualTreeHelper.GetChild(objCanvas, 0);
            TextBlock objTextBlock = (TextBlock)VisualTreeHelper.GetChild(objCanvas, 1);
            LinearGradientBrush linGrBrush = new LinearGradientBrush();
            linGrBrush.StartPoint = new Point(0.5, 0);
            linGrBrush.EndPoint = new Point(0.5, 1);
            linGrBrush.GradientStops.Add(new GradientStop(Colors.White, 0));
            linGrBrush.GradientStops.Add(new GradientStop(Color.FromRgb(212, 220, 223), 1));
            objTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(50, 50, 48));
            objPath.Fill = linGrBrush;
            // An empty tag marks the canvas inactive, so its next click starts a fetch.
            objCanvas.Tag = "";
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBoxSender = (CheckBox)sender;
            // The checkbox tag holds the entry ID, which is looked up in ItemsSource and used as
            // the key in the SQLite store.
            int tagId = Convert.ToInt32(checkBoxSender.Tag);

            if (checkBoxSender.IsChecked != null && (bool)checkBoxSender.IsChecked)
            {
                var calModel = ItemsSource.Where(x => x.ID == tagId).FirstOrDefault();//这里只能单条插入。
                // The existence check keeps a second click on the same entry from inserting it
                // twice.
                if (!sqliteHelp.CheckHasCalendar(tagId))
                {
                    sqliteHelp.InsertToCalendar(tagId, calModel.Time, calModel.Country, calModel.CPIName, 1);
                }
            }
            else
            {
                // Unchecking deletes only if the entry was stored, so an unknown ID is a no-op.
                if (sqliteHelp.CheckHasCalendar(tagId))
                {
                    sqliteHelp.DeleteCalendar(tagId);
                }
            }
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            // With cleanup done here, the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls no-ops; managed members are released only when called
            // from Dispose().
            if (!disposed)
            {
                if (disposing)
                {
                    if (threadRegist != null)
                    {
                        // The thread is stopped before ItemsSource is nulled, so no fetch writes
                        // into a missing collection.
                        threadRegist.Abort();
                    }
                    ItemsSource.Clear();
                    ItemsSource = null;
                    this.sqliteHelp = null;
                    // Failures while unsubscribing or closing the channel are ignored, so disposal
                    // still finishes, aborts the channel factory and sets the flag.
                    try
                    {
                        pushProxy.UnRegist();
                        pushProxy = null;
                        this.callback = null;
                        // Abort closes the factory immediately instead of waiting for a graceful
                        // close.
                        this.channelFactory.Abort();
                        this.channelFactory = null; 
                    }
                    catch (Exception)
                    {
                        if (this.channelFactory != null)
                        {
                            this.channelFactory.Abort();
                        }
                    }
                }
                disposed = true;
            }
        }

        #endregion
    }
}
