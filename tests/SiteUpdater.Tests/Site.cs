using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using JallaVio;

namespace SiteUpdater.Tests
{
    /// <summary>
    /// 每个测试从发布的 SiteUpdater.cfg、Security 的设置文件和空的下载目录开始，结束时还原设置
    /// </summary>
    public abstract class Site : IDisposable
    {
        /// <summary>
        /// Static, so the shipped copy is read once and reused by every test.
        /// </summary>
        static readonly string shippedConfig = File.ReadAllText(Path.Combine(Application.StartupPath, "shipped", "SiteUpdater.cfg"));

        protected Site()
        {
            File.WriteAllText(Common.SITE_CONFIG, shippedConfig);
            WriteSecurity("1.0.0.0", "SITE0001");
            foreach (string file in new[] { Common.TERM_UPDATER_CONFIG, Common.TERM_UPDATER_CONFIG_BACKUP, Common.POLICY_FILE, Common.TERM_CONFIG })
                File.Delete(file);
            foreach (string folder in new[] { Common.DOWNLOAD_ROOT, Common.DOWNLOAD_TERM_ROOT })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }

        /// <summary>
        /// 扫描保存终端升级包的位置：TermFile\产品\版本\文件
        /// </summary>
        protected static string TermPackage
        {
            get { return Path.Combine(Common.DOWNLOAD_TERM_ROOT, "Clisvc", "1.1.0.0", "Clisvc.pkg"); }
        }

        protected static void WriteSecurity(string version, string siteId)
        {
            // Key=value lines, the form the Security product parses for its Version and SiteId
            // answers.
            File.WriteAllText(Path.Combine(Application.StartupPath, "Security.ini"), "Version=" + version + "\nSiteId=" + siteId + "\n");
        }

        protected static object Field(object owner, string name)
        {
            // Only private instance fields are found; an unknown name makes GetField return null,
            // and GetValue then throws.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected static DataGridView Grid(Form form, string name)
        {
            return (DataGridView)Field(form, name);
        }

        public virtual void Dispose()
        {
            File.WriteAllText(Common.SITE_CONFIG, shippedConfig);
        }
    }
}
