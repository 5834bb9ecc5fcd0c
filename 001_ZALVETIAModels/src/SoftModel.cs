using System;

namespace ZALVETIA.Models
{
    /// <summary>
    /// Version is kept as a plain string; nothing here parses or orders it.
    /// </summary>
    public class SoftModel
    {
        public string Name { get; set; }

        public string Directory { get; set; }

        public string Version { get; set; }
    }
}
