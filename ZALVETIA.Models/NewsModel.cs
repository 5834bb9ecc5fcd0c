using System;
using System.Runtime.Serialization;

namespace ZALVETIA.Models
{
    /// <summary>
    /// Every property is a DataMember, so renaming any of them changes the serialized member name.
    /// </summary>
    [DataContract]
    public class NewsModel
    {
        /// <summary>
        /// Held as given; this type neither computes nor checks it.
        /// </summary>
        [DataMember]
        public string MD5 { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// 详细URL
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        public string ShortTitle { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [DataMember]
        public string Summary { get; set; }

        /// <summary>
        /// 显示时间
        /// </summary>
        [DataMember]
        public DateTime ShowTime { get; set; }
    }
}
