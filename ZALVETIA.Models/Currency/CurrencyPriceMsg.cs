using System;
using System.Runtime.Serialization;

namespace ZALVETIA.Models.Currency
{
    /// <summary>
    /// Prices use decimal so quoted values keep their exact decimal digits instead of binary
    /// floating-point rounding.
    /// </summary>
    [DataContract]
    public class CurrencyPriceMsg
    {
        /// <summary>
        /// Code1 and Code2 together name the pair; this type does not check them or the prices
        /// against each other.
        /// </summary>
        [DataMember]
        /// <summary>
        /// 一级货币
        /// </summary>
        public string Code1 { get; set; }

        [DataMember]
        /// <summary>
        /// 二级货币
        /// </summary>
        public string Code2 { get; set; }

        [DataMember]
        /// <summary>
        /// 最新价
        /// </summary>
        public decimal NewPrice { get; set; }

        [DataMember]
        /// <summary>
        /// 买入价
        /// </summary>
        public decimal BuyPrice { get; set; }

        [DataMember]
        /// <summary>
        /// 卖出价
        /// </summary>
        public decimal SellPrice { get; set; }

        [DataMember]
        /// <summary>
        /// 昨日收盘价
        /// </summary>
        public decimal YesterdayClosePrice { get; set; }

        [DataMember]
        /// <summary>
        /// 今日开盘价
        /// </summary>
        public decimal TodayOpenPrice { get; set; }

        [DataMember]
        /// <summary>
        /// 最低价
        /// </summary>
        public decimal LowPrice { get; set; }

        [DataMember]
        /// <summary>
        /// 最高价
        /// </summary>
        public decimal HighPrice { get; set; }

        /// <summary>
        /// Stored as supplied; nothing here derives it from NewPrice and YesterdayClosePrice.
        /// </summary>
        [DataMember]
        /// <summary>
        /// 涨幅率
        /// </summary>
        public decimal ChangeRate { get; set; }
        
        [DataMember]
        /// <summary>
        /// 数据更新时间
        /// </summary>
        public DateTime UpdateTime { get; set; }
    }
}
