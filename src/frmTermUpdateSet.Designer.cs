namespace JallaVio
{
    partial class frmTermUpdateSet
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
            this.dgvTermSet = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTermSet)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvTermSet
            // 
            this.dgvTermSet.AllowUserToAddRows = false;
            this.dgvTermSet.AllowUserToDeleteRows = false;
            this.dgvTermSet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvTermSet.Location = new System.Drawing.Point(0, 0);
            this.dgvTermSet.Name = "dgvTermSet";
            this.dgvTermSet.Size = new System.Drawing.Size(640, 360);
            this.dgvTermSet.TabIndex = 0;
            this.dgvTermSet.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dgvTermSet_DataBindingComplete);
            // 
            // frmTermUpdateSet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 360);
            this.Controls.Add(this.dgvTermSet);
            this.Name = "frmTermUpdateSet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "终端设置";
            ((System.ComponentModel.ISupportInitialize)(this.dgvTermSet)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvTermSet;
    }
}
