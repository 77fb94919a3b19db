namespace JallaVio
{
    partial class frmSiteVerInfo
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvVerInfo = new System.Windows.Forms.DataGridView();
            this.产品名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.版本 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.更新日期 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvVerInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvVerInfo
            // 
            this.dgvVerInfo.AllowUserToAddRows = false;
            this.dgvVerInfo.AllowUserToDeleteRows = false;
            this.dgvVerInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.产品名称,
            this.版本,
            this.更新日期});
            this.dgvVerInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvVerInfo.Location = new System.Drawing.Point(0, 0);
            this.dgvVerInfo.Name = "dgvVerInfo";
            this.dgvVerInfo.ReadOnly = true;
            this.dgvVerInfo.RowHeadersVisible = false;
            this.dgvVerInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvVerInfo.Size = new System.Drawing.Size(480, 200);
            this.dgvVerInfo.TabIndex = 0;
            // 
            // 产品名称
            // 
            this.产品名称.HeaderText = "产品名称";
            this.产品名称.Name = "产品名称";
            this.产品名称.Width = 180;
            // 
            // 版本
            // 
            this.版本.HeaderText = "版本";
            this.版本.Name = "版本";
            this.版本.Width = 120;
            // 
            // 更新日期
            // 
            this.更新日期.HeaderText = "更新日期";
            this.更新日期.Name = "更新日期";
            this.更新日期.Width = 160;
            // 
            // frmSiteVerInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 200);
            this.Controls.Add(this.dgvVerInfo);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSiteVerInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "版本信息";
            ((System.ComponentModel.ISupportInitialize)(this.dgvVerInfo)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvVerInfo;
        private System.Windows.Forms.DataGridViewTextBoxColumn 产品名称;
        private System.Windows.Forms.DataGridViewTextBoxColumn 版本;
        private System.Windows.Forms.DataGridViewTextBoxColumn 更新日期;
    }
}
