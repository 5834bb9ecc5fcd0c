/*
 * Shows a live list of news items in a grid inside a user control. The constructor binds an
 * observable collection to the grid and starts a background thread. That thread opens a duplex WCF
 * channel, copies the news the service already holds into the collection, and then registers for
 * further pushes. Each change it makes to the collection is marshalled to the UI thread through
 * the dispatcher. Dispose stops that thread, clears the list, unregisters from the service and
 * aborts the channel factory, while a shared disposed flag keeps queued work from touching the
 * list afterwards.
 */
namespace ZALVETIA.Forex.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.Threading;
    using System.Windows.Controls;
    using ZALVETIA.Forex.Business;
    using ZALVETIA.Models;
    using ZALVETIA.News.Interface;


    public partial class News : UserControl, IDisposable
    {
        /// <summary>
        /// Set once teardown has run; read by the background thread and by the actions it queues on
        /// the dispatcher.
        /// </summary>
        bool disposed = false;
        NewsCallBack callback;
        DuplexChannelFactory<IPublisher> channelFactory;
        IPublisher pushProxy;
        Thread threadRegist;

        /// <summary>
        /// Bound to the grid in the constructor and set to null by Dispose, so it must not be used
        /// after disposal.
        /// </summary>
        public ObservableCollection<NewsModel> ItemSource { get; set; }

        public News()
        {
            this.InitializeComponent();
            this.ItemSource = new ObservableCollection<NewsModel>();
            // The collection is bound before the thread starts, so every item the thread inserts
            // appears in the grid.
            this.gridNews.ItemsSource = this.ItemSource;
            // Connecting runs on its own thread so the constructor returns without waiting for the
            // service.
            this.threadRegist = new System.Threading.Thread(this.RegistSubscriber);
            this.threadRegist.Priority = ThreadPriority.Normal;
            this.threadRegist.Start();
        }

        ~News()
        {
            // Only marks the control disposed: when called from the finalizer, the thread, list
            // and channel are left alone.
            this.Dispose(false);
        }

        void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The hyperlink's Tag must be set, since ToString is called on it; its text is passed
            // to the detail view.
            var w = new NetNewsDetail(((System.Windows.Documents.Hyperlink)sender).Tag.ToString());
            w.ShowDialog();
        }

        /// <summary>
        /// 注册新闻订阅
        /// </summary>
        void RegistSubscriber()
        {
            try
            {
                this.callback = new NewsCallBack(this);
                // The endpoint named NewsSubscriber is read from the application's configuration,
                // and the InstanceContext wraps the callback so the service can call back into it.
                this.channelFactory = new DuplexChannelFactory<IPublisher>(new InstanceContext(this.callback), "NewsSubscriber");
                this.pushProxy = this.channelFactory.CreateChannel();
                // Items the service already holds are loaded before registering for new ones.
                Queue<NewsModel> newslist = this.pushProxy.HasPushedNews();
                if (newslist != null && newslist.Count > 0)
                {
                    while (newslist.Count > 0)
                    {
                        // Invoke is synchronous, so each item is added on the UI thread before the
                        // next is taken. Because each goes to index 0, a queue A, B, C ends up
                        // shown as C, B, A.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                if (!this.disposed)
                                {
                                    this.ItemSource.Insert(0, newslist.Dequeue());
                                }
                            }));
                    }
                }
                // Registration follows the backlog load, and only when both succeed is the wait
                // image swapped for the grid.
                this.pushProxy.Regist();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                this.gifWaiting.Visibility = System.Windows.Visibility.Hidden;
                                this.gridNews.Visibility = System.Windows.Visibility.Visible;
                            }));
            }
            catch (Exception)
            {
                // Dispose aborts this thread and the channel, so failures after it are expected.
                // Any failure, such as an unreachable service, ends the thread: rethrown on this
                // thread it would end the whole program. Before Dispose the wait sign stays.
                if (this.disposed)
                {
                    System.Threading.Thread.CurrentThread.Abort();
                }
            }
        }

        void datagrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid d = (DataGrid)sender;
            // Setting -1 clears the selection, so clicking a row never leaves it highlighted.
            d.SelectedIndex = -1;  
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Teardown is already done, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            // The flag makes repeat calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.threadRegist != null)
                    {
                        // The thread is stopped first so it no longer feeds the list that is
                        // cleared below.
                        this.threadRegist.Abort(); 
                    }
                    this.ItemSource.Clear();
                    this.ItemSource = null;
                    // Channel errors during teardown are swallowed so a failed connection does not
                    // make Dispose throw; the channel factory is aborted all the same.
                    try
                    {
                        // If the thread never created the proxy, this throws, and the catch below
                        // still aborts any factory that exists.
                        this.pushProxy.UnRegist();
                        this.pushProxy = null;
                        this.callback = null;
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
                this.disposed = true;
            }

        }
    }
}
