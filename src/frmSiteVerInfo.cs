/*
 * Fills a read-only grid with one row per site product, showing the display name from
 * GetProductCHNName, the version and the update date.
 */
using System.Windows.Forms;

namespace JallaVio
{
    /// <summary>
    /// 版本信息：列出场所端产品的名称、版本和更新日期
    /// </summary>
    public partial class frmSiteVerInfo : Form
    {
        public frmSiteVerInfo()
        {
            InitializeComponent();

            SiteProduct[] siteProducts = Common.GetSiteProducts();
            // A null product array leaves the grid empty.
            if (siteProducts == null)
                return;

            foreach (SiteProduct sp in siteProducts)
            {
                dgvVerInfo.Rows.Add(Common.GetProductCHNName(sp.Name, "VersionForm"), sp.Version, sp.UpdateDate);
            }
        }
    }
}
