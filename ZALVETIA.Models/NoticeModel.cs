using System;

namespace ZALVETIA.Models
{
    /// <summary>
    /// SendTime is nullable, so a notice without a send time needs no placeholder date; CreateTime
    /// is not nullable and always holds a value.
    /// </summary>
    public class NoticeModel
    {
        /// <summary>
        /// 提示信息ID标识
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Notice { get; set; }

        /// <summary>
        /// 是否发送成功标识
        /// </summary>
        public bool HasSent { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime? SendTime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 创建用户
        /// </summary>
        public string CreateUser { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
