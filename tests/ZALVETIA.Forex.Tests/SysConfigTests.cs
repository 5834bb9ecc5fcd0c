/*
 * Pins the version string and both window names that SysConfig derives from this assembly's file
 * version.
 */
using Xunit;
using ZALVETIA.Forex.Business;

namespace ZALVETIA.Forex.Tests
{
    public class SysConfigTests
    {
        /// <summary>
        /// 窗体标题：名称加主、次版本号（本程序集的文件版本为 1.0.0.0）
        /// </summary>
        [Fact]
        public void TitleIsNameWithMajorAndMinorVersion()
        {
            SysConfig config = new SysConfig();

            Assert.Equal("1.0.0.0", config.Version);
            Assert.Equal("环球通 V1.0", config.Name1st);
            // Unlike Name1st, this name uses a lowercase v and three version parts.
            Assert.Equal("环球通 v1.0.0", config.Name2nd);
        }
    }
}
