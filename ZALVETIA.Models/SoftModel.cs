using System;

namespace ZALVETIA.Models
{
    /// <summary>
    /// Version is kept as a plain string; nothing here parses or orders it.
    /// </summary>
    public class SoftModel
    {
        /// <summary>
        /// 程序名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 程序目录
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// 程序最后版本号
        /// </summary>
        public string Version { get; set; }
    }
}
