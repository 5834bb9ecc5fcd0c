/*
 * Keeps the quote grid of a Currency control in step with the rate service. AppendToItemsSource
 * fills the grid with either the USD pairs or the cross pairs and gives every colour the model's
 * default NotifyColor(). Publish finds the row for a pushed pair by both codes and sets each
 * colour by comparing the row's old value with the pushed one. Only after that does it copy the
 * new prices in through SetPrices. Once SetPrices has run there is no old value left to compare
 * against, which is why the colours are set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using ZALVETIA.Currency.Interface;
using ZALVETIA.Forex.Models;
using ZALVETIA.Models.Currency;

namespace ZALVETIA.Forex.Business
{
    /// <summary>
    /// 即时行情推送：更新对应货币对的行，并按涨跌着色
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CurrencyCallBack : ISubscriber
    {
        private Controls.Currency currency;

        public CurrencyCallBack(Controls.Currency currency)
        {
            this.currency = currency;
        }

        public void Publish(CurrencyPriceMsg msg)
        {
            // This runs on the UI thread because the rows are bound to the grid. The Suspend check
            // runs there too, so a switch made after the push arrived but before this update runs
            // is still seen.
            currency.Dispatcher.BeginInvoke(new Action(() =>
            {
                // 切换直盘、交叉盘或已释放时不更新
                if (currency.Suspend)
                {
                    return;
                }
                // Both codes are matched in order, so a push for USD/EUR does not update a EUR/USD
                // row.
                CurrencyPriceModel model = currency.ItemsSource.FirstOrDefault(x => x.Code1 == msg.Code1 && x.Code2 == msg.Code2);
                if (model == null)
                {
                    return;
                }
                model.NewPriceColor = model.NotifyColor(model.NewPrice, msg.NewPrice);
                model.BuyPriceColor = model.NotifyColor(model.BuyPrice, msg.BuyPrice);
                model.SellPriceColor = model.NotifyColor(model.SellPrice, msg.SellPrice);
                model.LowPriceColor = model.NotifyColor(model.LowPrice, msg.LowPrice);
                model.HighPriceColor = model.NotifyColor(model.HighPrice, msg.HighPrice);
                model.ChangeRateColor = model.NotifyColor(model.ChangeRate, msg.ChangeRate);
                SetPrices(model, msg);
            }));
        }

        /// <summary>
        /// 填充列表：zp 为直盘（含美元的货币对），jxp 为交叉盘
        /// </summary>
        public void AppendToItemsSource(ObservableCollection<CurrencyPriceModel> itemsSource, IList<CurrencyPriceMsg> msgs, string type)
        {
            foreach (CurrencyPriceMsg msg in msgs)
            {
                // Example: EUR/USD gives direct = true and is kept only when type is "zp". EUR/JPY
                // gives false and is kept for any type other than "zp", not only "jxp". The codes
                // are compared case-sensitively.
                bool direct = msg.Code1 == "USD" || msg.Code2 == "USD";
                if (direct == (type == "zp"))
                {
                    CurrencyPriceModel model = new CurrencyPriceModel { Code1 = msg.Code1, Code2 = msg.Code2 };
                    model.NewPriceColor = model.BuyPriceColor = model.SellPriceColor = model.NotifyColor();
                    model.LowPriceColor = model.HighPriceColor = model.ChangeRateColor = model.NotifyColor();
                    SetPrices(model, msg);
                    itemsSource.Add(model);
                }
            }
        }

        /// <summary>
        /// Copies every price field and the update time but no colours, so callers set the colours
        /// themselves.
        /// </summary>
        private void SetPrices(CurrencyPriceModel model, CurrencyPriceMsg msg)
        {
            model.NewPrice = msg.NewPrice;
            model.BuyPrice = msg.BuyPrice;
            model.SellPrice = msg.SellPrice;
            model.YesterdayClosePrice = msg.YesterdayClosePrice;
            model.TodayOpenPrice = msg.TodayOpenPrice;
            model.LowPrice = msg.LowPrice;
            model.HighPrice = msg.HighPrice;
            model.ChangeRate = msg.ChangeRate;
            model.UpdateTime = msg.UpdateTime;
        }
    }
}
