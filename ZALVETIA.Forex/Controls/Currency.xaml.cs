/*
 * Shows a grid of currency prices fetched from a duplex WCF service, with two tab canvases that
 * choose whether the "zp" or "jxp" list is loaded. The constructor opens a duplex channel whose
 * callback object holds this control, fills an observable collection bound to the grid with the
 * "zp" list, and then calls Regist on the proxy. Clicking the inactive tab clears the collection,
 * swaps the tab styling and reloads with the other type. Dispose calls UnRegist and aborts the
 * channel factory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.ServiceModel;
using System.Collections.ObjectModel;
using ZALVETIA.Forex.Business;
using ZALVETIA.Forex.Models;
using ZALVETIA.Currency.Interface;
using ZALVETIA.Models.Currency;

namespace ZALVETIA.Forex.Controls
{
    public partial class Currency : UserControl, IDisposable
    {
        #region 字段

        private bool disposed = false;
        /// <summary>
        /// Created by channelFactory; GetCurrencys and Dispose both go through it, so it must exist
        /// before the first load.
        /// </summary>
        private IPublisher pushProxy;
        private CurrencyCallBack callback;
        private DuplexChannelFactory<IPublisher> channelFactory;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public Currency()
        {
            InitializeComponent();
            this.ItemsSource = new ObservableCollection<CurrencyPriceModel>();
            this.gridCurrency.ItemsSource = this.ItemsSource;
            this.callback = new CurrencyCallBack(this);
            // The callback is wrapped in an InstanceContext so the service can call back into it;
            // "CurrencySubscriber" names the client endpoint in configuration.
            this.channelFactory = new DuplexChannelFactory<IPublisher>(new InstanceContext(this.callback), "CurrencySubscriber");
            this.pushProxy = this.channelFactory.CreateChannel();

            this.SetActiveTab("cvs_zp");
            GetCurrencys("zp");
            this.Suspend = false;
            // Regist runs only after the initial "zp" list has been loaded and Suspend is false.
            this.pushProxy.Regist();
        }

        ~Currency()
        {
            this.Dispose(false);
        }

        #endregion

        #region 属性

        public bool Suspend { get; set; }

        public ObservableCollection<CurrencyPriceModel> ItemsSource { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// Fetches the full list from the service and hands it to the callback with the type
        /// string, which picks what is appended to ItemsSource.
        /// </summary>
        private void GetCurrencys(string type)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException("资源已经被释放。");
            }

            try
            {
               IList<CurrencyPriceMsg> currencys = this.pushProxy.GetCurrencys();
               callback.AppendToItemsSource(this.ItemsSource, currencys, type);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void datagrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            // Resetting the index right away means no row stays highlighted.
            dataGrid.SelectedIndex = -1;

        }

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Canvas canvas = (Canvas)sender;
            // A canvas whose Tag is "Active" is the current tab, so clicking it again does
            // nothing.
            if (canvas.Tag == null || !canvas.Tag.Equals("Active"))
            {
                // Suspend stays true while the collection is emptied and refilled, then returns to
                // false.
                this.Suspend = true;
                this.ItemsSource.Clear();
                if (canvas.Name.Equals("cvs_zp"))
                {
                    this.ClearActiveTab("cvs_jxp");
                    this.SetActiveTab(canvas.Name);
                    GetCurrencys("zp");
                }
                else
                {
                    this.ClearActiveTab("cvs_zp");
                    this.SetActiveTab(canvas.Name);
                    GetCurrencys("jxp");
                }
                this.Suspend = false;
            }            
        }

        private void SetActiveTab(string name)
        {
            Canvas cvs = (Canvas)this.main_cvs.FindName(name);
            // Expects the canvas's first visual child to be a Path and its second a TextBlock; any
            // other layout makes these casts throw.
            System.Windows.Shapes.Path p = (System.Windows.Shapes.Path)VisualTreeHelper.GetChild(cvs, 0);
            TextBlock txt = (TextBlock)VisualTreeHelper.GetChild(cvs, 1);

            LinearGradientBrush gra = new LinearGradientBrush();
            // Start and end points at x 0.5 give a vertical gradient from top to bottom.
            gra.StartPoint = new Point(0.5, 0);
            gra.EndPoint = new Point(0.5, 1);
            gra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(173, 239, 253), 0));
            gra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(86, 188, 211), 1));

            txt.Foreground = System.Windows.Media.Brushes.White;
            p.Fill = gra;
            cvs.Tag = "Active";
        }

        private void ClearActiveTab(string name)
        {
            Canvas cvs = (Canvas)this.main_cvs.FindName(name);
            System.Windows.Shapes.Path p = (System.Windows.Shapes.Path)VisualTreeHelper.GetChild(cvs, 0);
            TextBlock txt = (TextBlock)VisualTreeHelper.GetChild(cvs, 1);

            LinearGradientBrush gra = new LinearGradientBrush();
            gra.StartPoint = new Point(0.5, 0);
            gra.EndPoint = new Point(0.5, 1);
            gra.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 0));
            gra.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(212, 220, 223), 1));

            txt.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(50, 50, 48));
            p.Fill = gra;
            // An empty Tag marks this tab inactive, so Canvas_MouseDown will react to a click on
            // it.
            cvs.Tag = "";
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only an explicit Dispose releases the channel; the finalizer passes false and
                // just sets the flag.
                if (disposing)
                {
                    // 释放后不再处理推送
                    this.Suspend = true;
                    // 显示取消回调，通道出错（如服务已断开）时照常释放
                    try
                    {
                        this.pushProxy.UnRegist();
                    }
                    catch (Exception)
                    {
                    }

                    this.pushProxy = null;
                    this.callback = null;
                    // Abort closes the factory at once without waiting on a channel that may
                    // already be faulted.
                    this.channelFactory.Abort();
                    this.channelFactory = null;
                }
                this.disposed = true;
            }
        }

        #endregion

    }
}
