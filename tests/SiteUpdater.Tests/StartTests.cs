/*
 * Checks start-up and the smaller dialogs against the state Site sets up: the manager's own
 * version and terminal grid columns, the site version list after a refresh, the About text, which
 * terminal columns can be edited, ProductInfo's failure paths, and reading back an encrypted
 * setting. Parallel runs are disabled for the whole assembly because every test rewrites the same
 * files beside the program and shared statics such as Common.dsTerminals.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JallaVio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SiteUpdater.Tests
{
    public class StartTests : Site
    {
        [Fact]
        public void StartReadsOwnVersionBuildsColumnsAndCreatesBothSides()
        {
            using (frmManager form = new frmManager())
            {
                Assert.Equal("1.0.0.0", Common.SelfVersion);
                Assert.Equal(new[] { "终端名称", "IP", "MAC", "升级标志", "备注", "在线时间", "开机状态", "Control", "Control升级状态" },
                    Grid(form, "dgvTermialList").Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.NotNull(Field(form, "hc"));
                Assert.NotNull(Field(form, "hs"));
            }
        }

        [Fact]
        public void VersionInfoListsSiteProductsWithRefreshedVersions()
        {
            WriteSecurity("2.5.0.0", "SITE0001");
            Common.UpdateSiteVerInfo(null, null);

            using (frmSiteVerInfo form = new frmSiteVerInfo())
            {
                DataGridView grid = Grid(form, "dgvVerInfo");
                Assert.Equal(new[] { "iKeeper在线升级程序|1.0.0.0", "iKeeper服务器控制台|2.5.0.0" },
                    grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value));
            }
        }

        [Fact]
        public void AboutShowsOwnVersion()
        {
            // A frmManager is created first, as in the start-up test, before SelfVersion is read.
            using (new frmManager())
            using (frmAbout about = new frmAbout())
            {
                Assert.Contains("1.0.0.0", ((Label)Field(about, "lblVersion")).Text);
            }
        }

        [Fact]
        public void TermSettingsEditOnlyPermissionAndRemark()
        {
            Common.dsTerminals = new System.Data.DataSet();
            Common.dsTerminals.Tables.Add("Term").Columns.AddRange(new[] { "终端名称", "IP", "MAC", "升级标志", "备注", "在线时间" }.Select(n => new System.Data.DataColumn(n)).ToArray());
            Common.dsTerminals.Tables[0].Rows.Add("PC01", "127.0.0.2", "00-11-22-33-44-55", "不允许", "", "2026-12-14 00:00:00");

            using (frmTermUpdateSet form = new frmTermUpdateSet())
            {
                // Showing the form gives the grid a binding context, so its columns are generated
                // and DataBindingComplete sets ReadOnly.
                form.Show();
                DataGridView grid = Grid(form, "dgvTermSet");
                Assert.Equal(1, grid.Rows.Count);
                Assert.Equal(new[] { "升级标志", "备注" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => !c.ReadOnly).Select(c => c.Name));
            }
        }

        [Fact]
        public void ProductInfoFailsForUnknownProductAndMissingDll()
        {
            ProductInfo unknown = new ProductInfo();
            // FeeCenter has no entry in the shipped config, so GetSiteProduct returns null.
            Assert.False(unknown.LoadProduct("FeeCenter"));

            // The product exists but its Dll points to a missing file, so LoadProduct stops at
            // File.Exists; productType stays null, and SoftGetVersion returns false.
            Common.XmlStringToEncXmlFile(Common.SITE_CONFIG, "<config><SiteProducts><Product Name=\"Security\" Dll=\"Missing.exe\" Version=\"1\" UpdateDate=\"\" /></SiteProducts></config>");
            ProductInfo missing = new ProductInfo();
            Assert.False(missing.LoadProduct("Security"));
            System.Text.StringBuilder version;
            Assert.False(missing.SoftGetVersion(out version, 255, false));
        }

        [Fact]
        public void SettingWrittenEncryptedIsReadBack()
        {
            Common.XmlStringToEncXmlFile(Common.SITE_CONFIG, "<config><Config><LocalPort>9123</LocalPort></Config></config>");

            // The plain value must not appear in the file, yet GetConfigItem must decrypt it back
            // to "9123".
            Assert.DoesNotContain("9123", File.ReadAllText(Common.SITE_CONFIG));
            Assert.Equal("9123", Common.GetConfigItem("LocalPort"));
        }
    }
}
