/*
 * About dialog that shows the product name and the version held in Common.SelfVersion.
 */
using System.Windows.Forms;

namespace JallaVio
{
    /// <summary>
    /// 关于：程序名称与版本
    /// </summary>
    public partial class frmAbout : Form
    {
        public frmAbout()
        {
            InitializeComponent();
            lblVersion.Text = "版本：" + Common.SelfVersion;
        }
    }
}
