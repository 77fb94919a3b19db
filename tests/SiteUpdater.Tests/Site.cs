using System;
using System.IO;
using System.Windows.Forms;
using JallaVio;

namespace SiteUpdater.Tests
{
    /// <summary>
    /// 每个测试从发布的 SiteUpdater.cfg 和 Security 的设置文件开始，结束时还原
    /// </summary>
    public abstract class Site : IDisposable
    {
        static readonly string shippedConfig = File.ReadAllText(Path.Combine(Application.StartupPath, "shipped", "SiteUpdater.cfg"));

        protected Site()
        {
            File.WriteAllText(Common.SITE_CONFIG, shippedConfig);
            WriteSecurity("1.0.0.0", "SITE0001");
        }

        protected static void WriteSecurity(string version, string siteId)
        {
            File.WriteAllText(Path.Combine(Application.StartupPath, "Security.ini"), "Version=" + version + "\nSiteId=" + siteId + "\n");
        }

        public virtual void Dispose()
        {
            File.WriteAllText(Common.SITE_CONFIG, shippedConfig);
        }
    }
}
