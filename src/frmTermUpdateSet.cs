/*
 * Binds the grid to the first table of the shared Common.dsTerminals, then locks every column
 * except 升级标志 and 备注.
 */
using System.Windows.Forms;

namespace JallaVio
{
    /// <summary>
    /// 终端设置：只能修改终端的升级标志和备注
    /// </summary>
    public partial class frmTermUpdateSet : Form
    {
        public frmTermUpdateSet()
        {
            InitializeComponent();
            dgvTermSet.DataSource = Common.dsTerminals.Tables[0];
        }

        private void dgvTermSet_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewColumn column in dgvTermSet.Columns)
            {
                // Runs after each binding, because the generated columns exist only then; the
                // names must match exactly.
                column.ReadOnly = !(column.Name.Equals("升级标志") || column.Name.Equals("备注"));
            }
        }
    }
}
