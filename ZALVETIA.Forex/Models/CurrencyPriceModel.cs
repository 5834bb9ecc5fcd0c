/*
 * Holds one currency pair's quote for WPF data binding: the two codes, current, buy, sell, open,
 * previous close, low and high prices, change rate, update time, and a Brush for each displayed
 * price. Every property setter stores its value and then raises PropertyChanged with the
 * property's name, even when the new value equals the old one, so each assignment refreshes the
 * bound views. The Brush properties are independent of the prices: assigning a price never changes
 * a colour, and nothing in the class calls NotifyColor.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace ZALVETIA.Forex.Models
{
    public class CurrencyPriceModel : INotifyPropertyChanged
    {
        #region member field

        /// <summary>
        /// The code fields start as null and the decimals as zero until a caller assigns them.
        /// </summary>
        private String code1;
        private String code2;
        private decimal newPrice;
        private decimal buyPrice;
        private decimal sellPrice;
        private decimal yesterdayClosePrice;
        private decimal todayOpenPrice;
        private decimal lowPrice;
        private decimal highPrice;
        private decimal changeRate;
        private DateTime updateTime;
        /// <summary>
        /// The brush fields stay null until assigned, so a view bound to them draws nothing at
        /// first.
        /// </summary>
        private Brush newPriceColor;
        private Brush buyPriceColor;
        private Brush sellPriceColor;
        private Brush lowPriceColor;
        private Brush highPriceColor;
        private Brush changeRateColor;

        #endregion

        #region member property
        /// <summary>
        /// The string passed to OnPropertyChanged in each setter must spell the property name
        /// exactly, or bindings on that property will not update.
        /// </summary>
        public String Code1
        {
            get { return code1; }
            set { code1 = value; OnPropertyChanged("Code1"); }
        }

        public String Code2
        {
            get { return code2; }
            set { code2 = value; OnPropertyChanged("Code2"); }
        }

        public decimal NewPrice
        {
            get { return newPrice; }
            set { newPrice = value; OnPropertyChanged("NewPrice"); }
        }

        public decimal BuyPrice
        {
            get { return buyPrice; }
            set { buyPrice = value; OnPropertyChanged("BuyPrice"); }
        }

        public decimal SellPrice
        {
            get { return sellPrice; }
            set { sellPrice = value; OnPropertyChanged("SellPrice"); }
        }

        public decimal YesterdayClosePrice
        {
            get { return yesterdayClosePrice; }
            set { yesterdayClosePrice = value; OnPropertyChanged("YesterdayClosePrice"); }
        }

        public decimal TodayOpenPrice
        {
            get { return todayOpenPrice; }
            set { todayOpenPrice = value; OnPropertyChanged("TodayOpenPrice"); }
        }

        public decimal LowPrice
        {
            get { return lowPrice; }
            set { lowPrice = value; OnPropertyChanged("LowPrice"); }
        }

        public decimal HighPrice
        {
            get { return highPrice; }
            set { highPrice = value; OnPropertyChanged("HighPrice"); }
        }

        /// <summary>
        /// Stored as given; nothing here derives it from the other prices.
        /// </summary>
        public decimal ChangeRate
        {
            get { return changeRate; }
            set { changeRate = value; OnPropertyChanged("ChangeRate"); }
        }

        public DateTime UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; OnPropertyChanged("UpdateTime"); }
        }

        public Brush NewPriceColor
        {
            get { return newPriceColor; }
            set { newPriceColor = value; OnPropertyChanged("NewPriceColor"); }
        }

        public Brush BuyPriceColor
        {
            get { return buyPriceColor; }
            set { buyPriceColor = value; OnPropertyChanged("BuyPriceColor"); }
        }

        public Brush SellPriceColor
        {
            get { return sellPriceColor; }
            set { sellPriceColor = value; OnPropertyChanged("SellPriceColor"); }
        }

        public Brush LowPriceColor
        {
            get { return lowPriceColor; }
            set { lowPriceColor = value; OnPropertyChanged("LowPriceColor"); }
        }

        public Brush HighPriceColor
        {
            get { return highPriceColor; }
            set { highPriceColor = value; OnPropertyChanged("HighPriceColor"); }
        }

        public Brush ChangeRateColor
        {
            get { return changeRateColor; }
            set { changeRateColor = value; OnPropertyChanged("ChangeRateColor"); }
        }

        #endregion

        #region method


        /// <summary>
        /// Returns red when server is above local, green when below and black when equal, building
        /// a new SolidColorBrush on each call. For example, local 1.2500 and server 1.2510 give
        /// red, the reverse gives green, and calling with no arguments compares 0 with 0 and gives
        /// black.
        /// </summary>
        public Brush NotifyColor(decimal local = 0, decimal server = 0)
        {
            if (server > local)
                return new SolidColorBrush(Colors.Red);
            else if (server < local)
                return new SolidColorBrush(Colors.Green);
            else
                return new SolidColorBrush(Colors.Black);
        }

        #endregion

        #region change event

        /// <summary>
        /// WPF bindings subscribe here to learn which property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends the given name to every subscriber. When no handler is attached, the null check
        /// skips the call, so the setters still work on an unbound instance.
        /// </summary>
        private void OnPropertyChanged(String name)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
