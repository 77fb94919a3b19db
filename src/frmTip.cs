/*
 * Topmost tool window showing a message; closing it raises OnCloseTip for whichever code
 * subscribed, and nothing fails if no one did.
 */
using System.Windows.Forms;

namespace JallaVio
{
    /// <summary>
    /// 终端升级提示窗口，关闭时通知主界面
    /// </summary>
    public partial class frmTip : Form
    {
        public delegate void CloseTipHandle();
        public event CloseTipHandle OnCloseTip;

        public frmTip(string message)
        {
            InitializeComponent();
            lblMessage.Text = message;
        }

        private void frmTip_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (OnCloseTip != null)
                OnCloseTip();
        }
    }
}
