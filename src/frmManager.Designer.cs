namespace JallaVio
{
    partial class frmManager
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmManager));
            this.dgvTermialList = new System.Windows.Forms.DataGridView();
            this.终端编号 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.终端名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MAC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.产品名称 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.当前版本 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.升级版本 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.开机状态 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.升级状态 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAllow = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDontAllow = new System.Windows.Forms.ToolStripMenuItem();
            this.altToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.timiDEL = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbSave = new System.Windows.Forms.ToolStripButton();
            this.tsbTermSet = new System.Windows.Forms.ToolStripButton();
            this.tsbVerInfo = new System.Windows.Forms.ToolStripButton();
            this.tsbClose = new System.Windows.Forms.ToolStripButton();
            this.tsbAbout = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiManager = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTermialList)).BeginInit();
            this.contextMenuStrip2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvTermialList
            // 
            this.dgvTermialList.AllowUserToAddRows = false;
            this.dgvTermialList.AllowUserToDeleteRows = false;
            this.dgvTermialList.AllowUserToResizeRows = false;
            this.dgvTermialList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTermialList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.终端编号,
            this.终端名称,
            this.IP,
            this.MAC,
            this.产品名称,
            this.当前版本,
            this.升级版本,
            this.开机状态,
            this.升级状态});
            this.dgvTermialList.ContextMenuStrip = this.contextMenuStrip2;
            this.dgvTermialList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvTermialList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvTermialList.Location = new System.Drawing.Point(0, 0);
            this.dgvTermialList.Name = "dgvTermialList";
            this.dgvTermialList.RowTemplate.Height = 23;
            this.dgvTermialList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTermialList.Size = new System.Drawing.Size(915, 684);
            this.dgvTermialList.TabIndex = 2;
            this.dgvTermialList.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dgvTermialList_RowPostPaint);
            // 
            // 终端编号
            // 
            this.终端编号.DataPropertyName = "终端编号";
            this.终端编号.HeaderText = "终端编号";
            this.终端编号.Name = "终端编号";
            this.终端编号.Width = 80;
            // 
            // 终端名称
            // 
            this.终端名称.DataPropertyName = "终端名称";
            this.终端名称.HeaderText = "终端名称";
            this.终端名称.Name = "终端名称";
            // 
            // IP
            // 
            this.IP.DataPropertyName = "IP";
            this.IP.HeaderText = "IP";
            this.IP.Name = "IP";
            // 
            // MAC
            // 
            this.MAC.DataPropertyName = "MAC";
            this.MAC.HeaderText = "MAC";
            this.MAC.Name = "MAC";
            this.MAC.Width = 200;
            // 
            // 产品名称
            // 
            this.产品名称.DataPropertyName = "产品名称";
            this.产品名称.HeaderText = "产品名称";
            this.产品名称.Name = "产品名称";
            this.产品名称.Width = 150;
            // 
            // 当前版本
            // 
            this.当前版本.DataPropertyName = "当前版本";
            this.当前版本.HeaderText = "当前版本";
            this.当前版本.Name = "当前版本";
            this.当前版本.Width = 150;
            // 
            // 升级版本
            // 
            this.升级版本.DataPropertyName = "升级版本";
            this.升级版本.HeaderText = "升级版本";
            this.升级版本.Name = "升级版本";
            this.升级版本.Width = 150;
            // 
            // 开机状态
            // 
            this.开机状态.DataPropertyName = "开机状态";
            this.开机状态.HeaderText = "开机状态";
            this.开机状态.Name = "开机状态";
            this.开机状态.Width = 80;
            // 
            // 升级状态
            // 
            this.升级状态.DataPropertyName = "升级状态";
            this.升级状态.HeaderText = "升级状态";
            this.升级状态.Name = "升级状态";
            this.升级状态.Width = 80;
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.AllowDrop = true;
            this.contextMenuStrip2.AutoSize = false;
            this.contextMenuStrip2.BackColor = System.Drawing.SystemColors.Control;
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAllow,
            this.tsmiDontAllow,
            this.altToolStripMenuItem,
            this.timiDEL});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.ShowImageMargin = false;
            this.contextMenuStrip2.Size = new System.Drawing.Size(120, 60);
            // 
            // tsmiAllow
            // 
            this.tsmiAllow.Name = "tsmiAllow";
            this.tsmiAllow.Size = new System.Drawing.Size(129, 22);
            this.tsmiAllow.Text = "允许升级(&A)";
            this.tsmiAllow.Click += new System.EventHandler(this.tsmiAllow_Click);
            // 
            // tsmiDontAllow
            // 
            this.tsmiDontAllow.Name = "tsmiDontAllow";
            this.tsmiDontAllow.Size = new System.Drawing.Size(129, 22);
            this.tsmiDontAllow.Text = "不允许升级(&N)";
            this.tsmiDontAllow.Click += new System.EventHandler(this.tsmiDontAllow_Click);
            // 
            // altToolStripMenuItem
            // 
            this.altToolStripMenuItem.BackColor = System.Drawing.Color.Red;
            this.altToolStripMenuItem.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.altToolStripMenuItem.Name = "altToolStripMenuItem";
            this.altToolStripMenuItem.Size = new System.Drawing.Size(116, 6);
            this.altToolStripMenuItem.Visible = false;
            // 
            // timiDEL
            // 
            this.timiDEL.Name = "timiDEL";
            this.timiDEL.Size = new System.Drawing.Size(129, 22);
            this.timiDEL.Text = "删除终端";
            this.timiDEL.Visible = false;
            this.timiDEL.Click += new System.EventHandler(this.timiDEL_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbRefresh,
            this.tsbSave,
            this.tsbTermSet,
            this.tsbVerInfo,
            this.tsbClose,
            this.tsbAbout});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(915, 56);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tsbRefresh.Image")));
            this.tsbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new System.Drawing.Size(60, 53);
            this.tsbRefresh.Text = "刷新列表";
            this.tsbRefresh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbRefresh.Visible = false;
            // 
            // tsbSave
            // 
            this.tsbSave.Image = ((System.Drawing.Image)(resources.GetObject("tsbSave.Image")));
            this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new System.Drawing.Size(60, 53);
            this.tsbSave.Text = "保存列表";
            this.tsbSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbSave.Visible = false;
            // 
            // tsbTermSet
            // 
            this.tsbTermSet.Image = ((System.Drawing.Image)(resources.GetObject("tsbTermSet.Image")));
            this.tsbTermSet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTermSet.Name = "tsbTermSet";
            this.tsbTermSet.Size = new System.Drawing.Size(60, 53);
            this.tsbTermSet.Text = "终端设置";
            this.tsbTermSet.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbTermSet.Visible = false;
            // 
            // tsbVerInfo
            // 
            this.tsbVerInfo.Image = ((System.Drawing.Image)(resources.GetObject("tsbVerInfo.Image")));
            this.tsbVerInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbVerInfo.Name = "tsbVerInfo";
            this.tsbVerInfo.Size = new System.Drawing.Size(60, 53);
            this.tsbVerInfo.Text = "版本信息";
            this.tsbVerInfo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsbClose
            // 
            this.tsbClose.Image = ((System.Drawing.Image)(resources.GetObject("tsbClose.Image")));
            this.tsbClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbClose.Name = "tsbClose";
            this.tsbClose.Size = new System.Drawing.Size(60, 53);
            this.tsbClose.Text = "隐藏窗口";
            this.tsbClose.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsbAbout
            // 
            this.tsbAbout.Image = ((System.Drawing.Image)(resources.GetObject("tsbAbout.Image")));
            this.tsbAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAbout.Name = "tsbAbout";
            this.tsbAbout.Size = new System.Drawing.Size(52, 53);
            this.tsbAbout.Text = "  关于  ";
            this.tsbAbout.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dgvTermialList);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 56);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(915, 684);
            this.panel1.TabIndex = 5;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 740);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(915, 22);
            this.statusStrip1.TabIndex = 6;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(900, 17);
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiManager,
            this.toolStripSeparator1,
            this.tsmiAbout,
            this.tsmiExit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(133, 76);
            // 
            // tsmiManager
            // 
            this.tsmiManager.Name = "tsmiManager";
            this.tsmiManager.Size = new System.Drawing.Size(132, 22);
            this.tsmiManager.Text = "主界面(&M)";
            this.tsmiManager.Click += new System.EventHandler(this.tsmiManager_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(129, 6);
            // 
            // tsmiAbout
            // 
            this.tsmiAbout.Name = "tsmiAbout";
            this.tsmiAbout.Size = new System.Drawing.Size(132, 22);
            this.tsmiAbout.Text = "关于(&A)";
            this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Size = new System.Drawing.Size(132, 22);
            this.tsmiExit.Text = "退出(X)";
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "iKeeper在线升级程序";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // frmManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(915, 762);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "iKeeper上网场所信息安全管理系统【在线升级程序】";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmManager_FormClosing);
            this.Load += new System.EventHandler(this.frmManager_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTermialList)).EndInit();
            this.contextMenuStrip2.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvTermialList;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbRefresh;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripButton tsbSave;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsmiManager;
        private System.Windows.Forms.ToolStripMenuItem tsmiAbout;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ToolStripMenuItem tsmiExit;
        private System.Windows.Forms.ToolStripButton tsbTermSet;
        private System.Windows.Forms.ToolStripButton tsbClose;
        private System.Windows.Forms.ToolStripButton tsbAbout;
        private System.Windows.Forms.ToolStripButton tsbVerInfo;
        private System.Windows.Forms.DataGridViewTextBoxColumn 终端编号;
        private System.Windows.Forms.DataGridViewTextBoxColumn 终端名称;
        private System.Windows.Forms.DataGridViewTextBoxColumn IP;
        private System.Windows.Forms.DataGridViewTextBoxColumn MAC;
        private System.Windows.Forms.DataGridViewTextBoxColumn 产品名称;
        private System.Windows.Forms.DataGridViewTextBoxColumn 当前版本;
        private System.Windows.Forms.DataGridViewTextBoxColumn 升级版本;
        private System.Windows.Forms.DataGridViewTextBoxColumn 开机状态;
        private System.Windows.Forms.DataGridViewTextBoxColumn 升级状态;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem tsmiAllow;
        private System.Windows.Forms.ToolStripSeparator altToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timiDEL;
        private System.Windows.Forms.ToolStripMenuItem tsmiDontAllow;

    }
}
