// 代替正式的软件更新服务（CheckUpdate）：配置中的最新版本 LatestVersion 比客户端给出的新时返回 true
using System;
using System.Configuration;
using System.ServiceModel;
using ZALVETIA.Update.Interface;

namespace ZALVETIA.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class UpdateService : IUpdate
    {
        public bool CheckNewProduct(string version)
        {
            Version given;
            Version latest = Full(Version.Parse(ConfigurationManager.AppSettings["LatestVersion"]));
            // 空的或解析不了的版本算作更旧
            return !Version.TryParse(version, out given) || latest > Full(given);
        }

        /// <summary>
        /// 补齐省略的部分，"1.0" 与 "1.0.0.0" 相同
        /// </summary>
        private static Version Full(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
