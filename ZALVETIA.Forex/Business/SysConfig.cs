using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace ZALVETIA.Forex.Business
{
    /// <summary>
    /// Holds fixed application identity values plus titles built at runtime from the assembly's
    /// file version; each getter recomputes its value on every read.
    /// </summary>
    class SysConfig
    {
        // 系统配置值  
        public string Name
        {
            get { return "环球通"; }
        }

        public Uri Logo
        {
            get { return new Uri("favicon.ico", UriKind.Relative); }
        }

        public string Name1st
        {
            get 
            {
                var arr = Version.Split('.');
                if (arr.Length> 1) return string.Format("{0} V{1}.{2}", Name, arr[0], arr[1]);
                if (arr.Length > 0) return string.Format("{0} V{1}.0", Name, arr[0]);
                return Name;
            }
        }

        public string Name2nd
        {
            get
            {
                var arr = Version.Split('.');
                if (arr.Length > 2) return string.Format("{0} v{1}.{2}.{3}", Name, arr[0], arr[1], arr[2]);
                if (arr.Length > 1) return string.Format("{0} v{1}.{2}", Name, arr[0], arr[1]);
                if (arr.Length > 0) return string.Format("{0} V{1}.0", Name, arr[0]);
                return Name;
            }
        }

        public string DomainName
        {
            get { return "http://www.tradingportal.example"; }
        }

        public string Version
        {
            get
            {
                // Read from the executing assembly's file on disk on each access, and both titles
                // above are built from it.
                var vi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                return vi.FileVersion; 
            }
        }

        public string Copyright
        {
            // The end year comes from the local clock at each read.
            get { return string.Format("Copyright © 2013~{0} TRADINGPORTAL.EXAMPLE Project", DateTime.Now.Year); }
        }

        public string Authorize
        {
            get { return "个人非商业用户";}
        }
    }
}
