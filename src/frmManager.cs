/*
 * Runs a tray-resident window that lists the terminals reporting to this site and shows the site's
 * own version checks and downloads. The constructor applies a skin, deletes leftover files, builds
 * the grid columns (fixed ones, then a version column and a status column per product), reads the
 * updater's version and the site id, and wires an HttpClient for version checks and an HttpServer
 * for terminal reports; any startup failure sets isRealExit so Load closes the form at once. Load
 * restores the saved list from Common.TERM_CONFIG into both Common.dsTerminals and the grid,
 * starts both services and a five-minute save timer, then hides to the tray. Grid rows and table
 * rows are matched by position, and gridLock guards both during updates and saves. Closing only
 * hides the window until RealExit or a session-end message sets isRealExit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using SkinSharp;
using System.IO.Compression;
using System.Collections;
using System.Xml;
using System.Threading;
using System.Resources;
using System.Drawing;
using System.Data;

namespace JallaVio
{
    
    public partial class frmManager : Form
    {
        /// <summary>
        /// Receives terminal reports and raises the refresh, error and notice events handled below;
        /// created only when the site id is read.
        /// </summary>
        HttpServer hs = null;
        /// <summary>
        /// Checks for newer versions and downloads them, reporting progress through
        /// OnFoundHighVersion; created together with hs.
        /// </summary>
        HttpClient hc = null;
        /// <summary>
        /// While false, FormClosing cancels the close and only hides the window; set by a startup
        /// failure, RealExit or the session-end message in WndProc.
        /// </summary>
        bool isRealExit = false;
        /// <summary>
        /// Set only by RealExit just before the last save, so that save resets the upgrade
        /// permission of each kept row.
        /// </summary>
        bool isFinallySave = false;

        /// <summary>
        /// Loop condition of the icon animation thread: StartDownloadingIcon sets it and
        /// StopDownloadingIcon clears it to end the loop.
        /// </summary>
        bool isDownloading = false;
        /// <summary>
        /// Delegates used with BeginInvoke and Invoke to run grid, status bar and tip updates on
        /// the UI thread.
        /// </summary>
        private delegate void DisplayStatusInfoCallBack(string strInfo);
        private delegate void AddNewRowCallBack(DataGridViewRow dgvr);
        private delegate void MessageTipCallBack(string message);
        

        /// <summary>
        /// Cycles 0, 1, 2 to pick the resource icons Downloading0 to Downloading2.
        /// </summary>
        int downloadingIconID = 0;
        ResourceManager rm = null;
        /// <summary>
        /// The one open tip window, or null; ShowTip opens a new one only while this is null.
        /// </summary>
        frmTip tipForm = null;

        /// <summary>
        /// A Windows Forms timer, so SaveTerminalList runs on the UI thread on each tick.
        /// </summary>
        System.Windows.Forms.Timer saveTerminalListTimer = null;
        /// <summary>
        /// True only while the terminal settings dialog is open; during that time unknown terminals
        /// are not added and periodic saves are skipped.
        /// </summary>
        bool bOpenTermUpdateSet = false;
        SkinH_Net skinh = null;
        public frmManager()
        {
            InitializeComponent();

            try
            {
                // The skin bytes come from the embedded resources; if the resource is absent,
                // skinbyte is null, reading its Length throws, and the catch ends startup.
                byte[] skinbyte = (new ResourceManager("JallaVio.Properties.Resources", this.GetType().Assembly)).GetObject("ikeeper") as byte[];
                skinh = new SkinH_Net();
                skinh.AttachRes(skinbyte, (uint)skinbyte.Length, null, 0, 0, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "iKeeper 在线升级程序", MessageBoxButtons.OK, MessageBoxIcon.Error);
                isRealExit = true;
                return;
            }

            //在程序启动时删除Term.cfg和TermList.xml
            try
            {
                if (File.Exists(Path.Combine(Application.StartupPath, "Term.cfg")))
                    File.Delete(Path.Combine(Application.StartupPath, "Term.cfg"));

                if (File.Exists(Path.Combine(Application.StartupPath, "TermList.xml")))
                    File.Delete(Path.Combine(Application.StartupPath, "TermList.xml"));

                Common.UpdateSiteVerInfo(null, null);

                // The form starts minimized; Load later hides it to the tray.
                this.WindowState = FormWindowState.Minimized;
                saveTerminalListTimer = new System.Windows.Forms.Timer();
                // 5 * 60 * 1000 = 300000 ms, so the list is saved and offline terminals are marked
                // every five minutes.
                saveTerminalListTimer.Interval = 5 * 60 * 1000;
                saveTerminalListTimer.Tick += new EventHandler(saveTerminalListTimer_Tick);

                rm = new ResourceManager("JallaVio.Properties.Resources", this.GetType().Assembly);

                if (!Directory.Exists(Common.DOWNLOAD_SITE_ROOT))
                    Directory.CreateDirectory(Common.DOWNLOAD_SITE_ROOT);
                if (!Directory.Exists(Common.DOWNLOAD_TERM_ROOT))
                    Directory.CreateDirectory(Common.DOWNLOAD_TERM_ROOT);
                if (!Directory.Exists(Common.DOWNLOAD_TEMP))
                    Directory.CreateDirectory(Common.DOWNLOAD_TEMP);

                // The designer columns are replaced. The fixed columns take indexes 0 to 6 in this
                // order, and hs_OnRefreshTermList writes new rows by these positions while
                // LoadTerminalList adds rows in the same order.
                dgvTermialList.Columns.Clear();
                dgvTermialList.Columns.Add("终端名称", "终端名称");
                dgvTermialList.Columns.Add("IP", "IP");
                dgvTermialList.Columns.Add("MAC", "MAC");
                dgvTermialList.Columns.Add("升级标志", "升级标志");
                dgvTermialList.Columns.Add("备注", "备注");
                dgvTermialList.Columns.Add("在线时间", "在线时间");
                dgvTermialList.Columns.Add("开机状态", "开机状态");

                List<TermInfo> termProductInfo = Common.GetTermProducts();
                if (termProductInfo != null)
                {
                    foreach (TermInfo termProduct in termProductInfo)
                    {
                        // Each product adds a pair: a column named after the product that holds
                        // its version, then its status column, so a status column always sits at
                        // its version column's index + 1. With products A and B, A is at 7, A升级状态
                        // at 8, B at 9 and B升级状态 at 10.
                        dgvTermialList.Columns.Add(termProduct.ProductName, Common.GetProductCHNName(termProduct.ProductName));
                        dgvTermialList.Columns.Add(termProduct.ProductName + "升级状态", "升级状态");
                    }
                }

                string oldTermProduct = Common.GetOldTermProducts();
                if (!string.IsNullOrEmpty(oldTermProduct))
                {
                    // Older products come as one ';'-separated string and get the same column
                    // pairs: "X;Y" adds X, X升级状态, Y, Y升级状态.
                    string[] ps = oldTermProduct.Split(';');
                    for (int i = 0; i < ps.Length; i++)
                    {
                        dgvTermialList.Columns.Add(ps[i], Common.GetProductCHNName(ps[i], "MainForm"));
                        dgvTermialList.Columns.Add(ps[i] + "升级状态", "升级状态");
                    }
                }

                ProductInfo upd = new ProductInfo();
                // The updater's own version is stored in Common.SelfVersion; failing either to
                // load the product or to read the version ends startup.
                if (upd.LoadProduct("SiteUpdater"))
                {
                    System.Text.StringBuilder verValue = new System.Text.StringBuilder();
                    if (upd.SoftGetVersion(out verValue, 255, false))
                    {
                        Common.SelfVersion = verValue.ToString();
                    }
                    else
                    {
                        MessageBox.Show("获取升级系统版本失败，因此升级系统无法正常工作，程序将退出！", "iKeeper 在线升级程序(#2)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        isRealExit = true;
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("获取升级系统版本失败，因此升级系统无法正常工作，程序将退出！", "iKeeper 在线升级程序(#1)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isRealExit = true;
                    return;
                }

                upd = new ProductInfo();
                // The site id read here becomes hc.SiteId. If it can't be read, hc and hs stay
                // null, and Load closes the form before it would start them.
                if (upd.LoadProduct("Security"))
                {
                    System.Text.StringBuilder siteId = new System.Text.StringBuilder();
                    if (upd.SoftGetId(out siteId, 255))
                    {
                        int result = 0;
                        //如果存在valid文件则调用
                        if (File.Exists(Path.Combine(Application.StartupPath, "VndValid.dll")))
                        {
                            FLib.VenderValidate(1, siteId.ToString(), "123", ref result);
                        }

                        // The client is handed this form, and the event handlers are attached
                        // before Load starts either service.
                        hc = new HttpClient(this);
                        hc.SiteId = siteId.ToString();

                        hc.OnFoundHighVersion += new HttpClient.FoundHighVersionHandler(hc_OnFoundHighVersion);
                        hs = new HttpServer();
                        hs.OnRefreshTermList += new HttpServer.RefreshTerminalListHandler(hs_OnRefreshTermList);
                        hs.OnError += new HttpServer.OnErrorHandler(hs_OnError);
                        hs.OnTermUpdateNotice += new HttpServer.TermUpdateNoticeHandler(hs_OnTermUpdateNotice);
                    }
                    else
                    {
                        MessageBox.Show("获取场所编码失败，因此升级系统无法正常工作，程序将退出！", "iKeeper 在线升级程序(#2)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        isRealExit = true;
                    }
                }
                else
                {
                    MessageBox.Show("获取场所编码失败，因此升级系统无法正常工作，程序将退出！", "iKeeper 在线升级程序(#1)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    isRealExit = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("程序启动发生异常，即将退出！\n原因：" + ex.Message, "iKeeper 在线升级程序", MessageBoxButtons.OK, MessageBoxIcon.Error);
                isRealExit = true;
            }
        }

        /// <summary>
        /// Draws the 1-based row number right-aligned in the row header, 4 pixels short of its
        /// width; row index 0 shows "1".
        /// </summary>
        private void dgvTermialList_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            Rectangle r = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, dgvTermialList.RowHeadersWidth - 4, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dgvTermialList.RowHeadersDefaultCellStyle.Font, r, dgvTermialList.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }

        void saveTerminalListTimer_Tick(object sender, EventArgs e)
        {
            SaveTerminalList();
        }

        /// <summary>
        /// Dispatches on the clicked item's Name. For tsbTermSet, ShowDialog blocks, so
        /// bOpenTermUpdateSet is true exactly while the settings dialog is open.
        /// </summary>
        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            switch (e.ClickedItem.Name)
            {
                case "tsbTermSet":
                    frmTermUpdateSet frmSet = new frmTermUpdateSet();
                    bOpenTermUpdateSet = true;
                    frmSet.ShowDialog();
                    bOpenTermUpdateSet = false;
                    break;
                case "tsbVerInfo":
                    frmSiteVerInfo frmVer = new frmSiteVerInfo();
                    frmVer.ShowDialog();
                    break;
                case "tsbAbout":
                    {
                        frmAbout frmAb = new frmAbout();
                        frmAb.ShowDialog();
                    }
                    break;
                case "tsbClose":
                    // Hiding leaves both services and the save timer running; the tray icon brings
                    // the window back.
                    this.Visible = false;
                    break;
            }
        }

        private void tsmiManager_Click(object sender, EventArgs e)
        {
            this.Visible = true;
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            RealExit();
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            this.Visible = true;
        }

        private void tsmiAbout_Click(object sender, EventArgs e)
        {
            frmAbout frmAbout = new frmAbout();
            frmAbout.ShowDialog();
        }

        /// <summary>
        /// isRealExit is checked first because hc and hs are null when startup failed. The saved
        /// list is loaded before hs starts, so reports are matched against the saved rows.
        /// </summary>
        private void frmManager_Load(object sender, EventArgs e)
        {
            if (isRealExit)
            {
                Close();
                return;
            }

            LoadTerminalList();
            hc.Start();
            hs.Start();

            saveTerminalListTimer.Start();
            
            //隐藏窗口到托盘
            Close();
        }

        private void frmManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close other than a real exit, including the title bar button, is turned into
            // hiding the window.
            if (!isRealExit)
            {
                e.Cancel = true;
                this.Visible = false;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // 0x11 is WM_QUERYENDSESSION, sent when Windows logs off or shuts down; setting
            // isRealExit lets the window close and not block the session ending.
            if (m.Msg == 0X11)
            {
                isRealExit = true;
            }
            base.WndProc(ref m);
        }

        void hs_OnTermUpdateNotice(object sender, string message)
        {
            // Posted with BeginInvoke, so the server thread does not wait for the tip; ShowTip
            // ignores the notice while a tip is already open.
            this.toolStrip1.BeginInvoke(new MessageTipCallBack(ShowTip), message);
        }

        void hs_OnRefreshTermList(object sender, JallaVio.HSArguments e)
        {
            //终端服务线程上的报告转到界面线程处理，表格只在界面线程上修改
            if (dgvTermialList.InvokeRequired)
            {
                // Invoke re-runs this handler on the UI thread and blocks the server thread until
                // it finishes.
                dgvTermialList.Invoke(new HttpServer.RefreshTerminalListHandler(hs_OnRefreshTermList), sender, e);
                return;
            }

            lock (gridLock)
            {
                if (e.ProductName.Split(';').Length == 0)
                    return;

                // e.ProductName and e.LowVersion are ';'-lists paired by position. "A;B", with A
                // at column 7 and no column for B, gives {7, -1}, and B's version is skipped.
                int[] indexGroup = GetIndexOfColumn(e.ProductName);
                if (indexGroup.Length == 0)
                    return;

                string[] lowVersions = e.LowVersion.Split(';');
                if (lowVersions.Length == 0)
                    return;

                int rowIndex = 0;
                // rowIndex is -1 when no grid row has this IP. An unknown terminal reported while
                // the settings dialog is open matches neither branch, so the report is dropped.
                if (!TermExist(e.IP, out rowIndex) && !bOpenTermUpdateSet)
                {
                    DataGridViewRow dgvr = new DataGridViewRow();
                    dgvr.CreateCells(dgvTermialList);
                    dgvr.Cells[0].Value = e.ComputerName;
                    dgvr.Cells[1].Value = e.IP;
                    dgvr.Cells[2].Value = e.Mac;
                    dgvr.Cells[5].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    dgvr.Cells[6].Value = "开机";
                    dgvr.Cells[6].Style.ForeColor = Color.Green;

                    for (int i = 0; i < indexGroup.Length; i++)
                    {
                        if (indexGroup[i] != -1)
                            dgvr.Cells[indexGroup[i]].Value = lowVersions[i];
                    }

                    // The row is posted, not added at once, so it reaches the grid after this
                    // handler returns, while its table row is added right away.
                    dgvTermialList.BeginInvoke(new AddNewRowCallBack(AddNewRowToGrid), dgvr);

                    // Values follow the table's column order 终端名称, IP, MAC, 升级标志, 备注, 在线时间, and a
                    // new terminal starts as 不允许 in the table.
                    Common.dsTerminals.Tables[0].Rows.Add(e.ComputerName ?? "", e.IP ?? "", e.Mac ?? "", "不允许", "", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else if (rowIndex != -1)
                {
                    // The grid row index is also used for the table, relying on both holding the
                    // terminals in the same order.
                    Common.dsTerminals.Tables[0].Rows[rowIndex]["在线时间"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    dgvTermialList.Rows[rowIndex].Cells["在线时间"].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    dgvTermialList.Rows[rowIndex].Cells["开机状态"].Value = "开机";
                    dgvTermialList.Rows[rowIndex].Cells["开机状态"].Style.ForeColor = Color.Green;

                    switch (e.UpdateStatus)
                    {
                        case JallaVio.HSArguments.UpdateStatusEnum.Live:
                            // For each product with a column, writes the reported version and sets
                            // the status cell at index + 1: 升级完成 in blue when it equals that
                            // product's HighVersion, else 未升级 in red. With A at 7, a report of
                            // "2.0" and HighVersion "2.0", cell 8 shows 升级完成.
                            for (int i = 0; i < indexGroup.Length; i++)
                            {
                                if (indexGroup[i] != -1)
                                {
                                    dgvTermialList.Rows[rowIndex].Cells[indexGroup[i]].Value = lowVersions[i];

                                    string[] productNames = e.ProductName.Split(';');
                                    
                                    Common.GetTermProducts().ForEach(delegate(TermInfo ti)
                                    {
                                        if (ti.ProductName.Equals(productNames[i]))
                                        {
                                            if (lowVersions[i].Equals(ti.HighVersion))
                                            {
                                                dgvTermialList.Rows[rowIndex].Cells[indexGroup[i] + 1].Value = "升级完成";
                                                dgvTermialList.Rows[rowIndex].Cells[indexGroup[i] + 1].Style.ForeColor = Color.Blue;
                                            }
                                            else
                                            {
                                                dgvTermialList.Rows[rowIndex].Cells[indexGroup[i] + 1].Value = "未升级";
                                                dgvTermialList.Rows[rowIndex].Cells[indexGroup[i] + 1].Style.ForeColor = Color.Red;
                                            }
                                        }
                                    });
                                }
                            }
                            break;
                        case JallaVio.HSArguments.UpdateStatusEnum.Ready:
                            // For these statuses e.ProductName is used whole as one column name,
                            // so it has to name a single product. A product that a scan recorded
                            // after the start has no column until the next start, so its status
                            // is not shown.
                            if (indexGroup[0] != -1)
                                dgvTermialList.Rows[rowIndex].Cells[e.ProductName + "升级状态"].Value = "准备升级";
                            break;
                        case JallaVio.HSArguments.UpdateStatusEnum.Updating:
                            if (indexGroup[0] != -1)
                            {
                                dgvTermialList.Rows[rowIndex].Cells[e.ProductName + "升级状态"].Value = "正在升级";
                                dgvTermialList.Rows[rowIndex].Cells[e.ProductName + "升级状态"].Style.ForeColor = Color.Green;
                            }
                            break;
                        case JallaVio.HSArguments.UpdateStatusEnum.Updated:
                            if (indexGroup[0] != -1)
                            {
                                dgvTermialList.Rows[rowIndex].Cells[e.ProductName + "升级状态"].Value = "升级完成";
                                dgvTermialList.Rows[rowIndex].Cells[e.ProductName + "升级状态"].Style.ForeColor = Color.Blue;
                            }

                            // After a finished update the terminal is set back to 不允许 in both grid
                            // and table, so another update needs permission again.
                            dgvTermialList.Rows[rowIndex].Cells["升级标志"].Value = "不允许";
                            Common.dsTerminals.Tables[0].Rows[rowIndex]["升级标志"] = "不允许";
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Held by hs_OnRefreshTermList and SaveTerminalList so neither changes the grid or table
        /// while the other is walking them.
        /// </summary>
        private object gridLock = new object();

        void hs_OnError(object sender, string message,bool dialog)
        {
            if (dialog)
            {
                // The message box is owned by this form.
                MessageBox.Show(this, message, "iKeeper 在线升级程序", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Non-dialog errors only switch the tray icon to Error and put the message in its
                // tooltip. NotifyIcon.Text accepts at most 63 characters, so longer text is cut.
                this.notifyIcon1.Icon = this.rm.GetObject("Error") as Icon;
                this.notifyIcon1.Text = message.Length > 63 ? message.Substring(0, 63) : message;
            }
        }

        /// <summary>
        /// Turns the client's progress into status bar text. DownLoading starts the tray icon
        /// animation, while DownLoaded and Error stop it and restore the default icon.
        /// </summary>
        void hc_OnFoundHighVersion(object sender, HCArguments e)
        {
            string strTemp = null;
            switch (e.Status)
            {
                case HCArguments.StatusEnum.None:
                    strTemp = "";
                    break;
                case HCArguments.StatusEnum.Scanning:
                    strTemp = "正在检索最新版本。。。。。。";
                    break;
                case HCArguments.StatusEnum.Comaparing:
                    strTemp = "正在核对版本信息。。。。。。";
                    break;
                case HCArguments.StatusEnum.DownLoading:
                    StartDownloadingIcon();
                    // ProductType "Site" marks a site product; any other value is reported as a
                    // terminal product.
                    if(e.ProductType.Equals("Site"))
                        strTemp = "发现场所端新版本 [ 产品名称：" + e.ProductName + "   版本号：" + e.HighVersion + " ]   状态：正在下载。。。。。。";
                    else
                        strTemp = "发现终端新版本 [ 产品名称：" + e.ProductName + "   版本号：" + e.HighVersion + " ]   状态：正在下载。。。。。。";
                    break;
                case HCArguments.StatusEnum.DownLoaded:
                    StopDownloadingIcon();
                    if (e.ProductType.Equals("Site"))
                        strTemp = "发现场所端新版本 [ 产品名称：" + e.ProductName + "   版本号：" + e.HighVersion + " ]   状态：下载完成！";
                    else
                        strTemp = "发现终端新版本 [ 产品名称：" + e.ProductName + "   版本号：" + e.HighVersion + " ]   状态：下载完成！";
                    break;
                case HCArguments.StatusEnum.Error:
                    StopDownloadingIcon();
                    // strTemp is still null here, and concatenating null adds nothing: an ErrorMsg
                    // of "timeout" gives "出错：timeout".
                    strTemp += "出错：" + e.ErrorMsg;
                    break;
            }
            // BeginInvoke moves the text to the UI thread without making the client wait.
            this.statusStrip1.BeginInvoke(new DisplayStatusInfoCallBack(DisplayStatusInfo), strTemp);
        }

        /// <summary>
        /// Returns one entry per ';'-separated name: the index of the first column whose Name
        /// matches exactly, or -1 if none does.
        /// </summary>
        int[] GetIndexOfColumn(string productNames)
        {
            string[] names = productNames.Split(';');
            int[] iGroup = new int[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                iGroup[i] = -1;
                for (int j = 0; j < dgvTermialList.Columns.Count; j++)
                {
                    if (dgvTermialList.Columns[j].Name.Equals(names[i]))
                    {
                        iGroup[i] = j;
                        break;
                    }
                }
            }
            return iGroup;
        }

        /// <summary>
        /// Scans the grid's IP cells in order and returns the first match; when none matches it
        /// returns false with rowIndex -1.
        /// </summary>
        private bool TermExist(string ip, out int rowIndex)
        {
            rowIndex = -1;
            for (int i = 0; i < this.dgvTermialList.Rows.Count; i++)
            {
                if (dgvTermialList.Rows[i].Cells["IP"].Value.Equals(ip))
                {
                    rowIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every grid row is aged by 在线时间. Rows last seen 7 or more days ago leave both grid and
        /// table; rows seen 5 or more minutes ago are marked 关机. Then the whole dataset is
        /// rewritten to Common.TERM_CONFIG. Exceptions are logged, not rethrown, so a timer tick
        /// never brings the program down.
        /// </summary>
        private void SaveTerminalList()
        {
            try
            {
                lock (gridLock)
                {            
                            // Nothing is saved while the table is empty or the settings dialog is
                            // open.
                            if (Common.dsTerminals.Tables.Count > 0 && Common.dsTerminals.Tables[0].Rows.Count > 0 && !bOpenTermUpdateSet)
                            {
                                ArrayList alDeleteList = new ArrayList();
                                int iRows = dgvTermialList.Rows.Count;
                                for (int i = 0; i < iRows; i++)
                                {
                                    DataGridViewRow dgvr ;
                                    if (dgvTermialList.Rows.Count > 1)
                                    {
                                        dgvr = dgvTermialList.Rows[i];
                                    }
                                    else
                                    {
                                        dgvr = dgvTermialList.Rows[0];
                                    }
                                    

                                    string strIP = dgvr.Cells["IP"].Value.ToString();
                                    TimeSpan oldTime = DateTime.Now - Convert.ToDateTime(dgvr.Cells["在线时间"].Value.ToString());                                   
                                    // A terminal last seen 8 days ago is removed; one last seen 10
                                    // minutes ago stays and is shown as 关机.
                                    if (oldTime.TotalDays >= 7)
                                    {
                                        alDeleteList.Add(dgvr);
                                        // Single quotes are doubled so the IP stays one string
                                        // literal in the Select filter: O'x becomes 'O''x'.
                                        DataRow[] drs = Common.dsTerminals.Tables[0].Select("IP='" + strIP.Replace("'", "''") + "'");
                                        foreach (DataRow dr1 in drs)
                                        {
                                            Common.dsTerminals.Tables[0].Rows.Remove(dr1);
                                        }
                                    }
                                    else
                                    {
                                        if (oldTime.TotalMinutes >= 5)
                                        {
                                            dgvTermialList.Rows[i].Cells["开机状态"].Value = "关机";
                                            dgvTermialList.Rows[i].Cells["开机状态"].Style.ForeColor = Color.Red;
                                        }
                                    }

                                    // Only on exit: every table row is set to 不允许, so permission
                                    // granted in one run is not written to the file for the next.
                                    // Table rows removed above shift the rest up by their count.
                                    if (isFinallySave && oldTime.TotalDays < 7)
                                        Common.dsTerminals.Tables[0].Rows[i - alDeleteList.Count]["升级标志"] = "不允许";
                                }

                                // Grid rows are removed only after the loop, so the loop's index i
                                // keeps pointing at the rows it started with.
                                for (int i = 0; i < alDeleteList.Count; i++)
                                {
                                    dgvTermialList.Rows.Remove(alDeleteList[i] as DataGridViewRow);
                                }

                                // The dataset is written as XML, parsed into an XmlDocument, and
                                // written out again indented by four spaces.
                                StringBuilder sb1 = new StringBuilder();

                                XmlWriter myXmlWriter = XmlWriter.Create(sb1);
                                Common.dsTerminals.WriteXml(myXmlWriter);
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.LoadXml(sb1.ToString());
                                myXmlWriter.Close();

                                StringBuilder sb = new StringBuilder();
                                using (StringWriter sw = new StringWriter(sb))
                                {
                                    using (XmlTextWriter xtw = new XmlTextWriter(sw))
                                    {
                                        xtw.Formatting = System.Xml.Formatting.Indented;
                                        xtw.Indentation = 4;
                                        xtw.IndentChar = ' ';
                                        xmlDoc.WriteContentTo(xtw);
                                        xtw.Close();
                                    }
                                    sw.Close();
                                }

                                // WriteAllText replaces the whole file with the current list.
                                File.WriteAllText(Common.TERM_CONFIG, sb.ToString());
                            }
                  
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "保存终端列表发生异常\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// A saved list is loaded into Common.dsTerminals, and each table row becomes a grid row at
        /// the same position, shown as 关机 in red until that terminal reports. With no file, or no
        /// table in it, an empty table is created instead.
        /// </summary>
        private void LoadTerminalList()
        {
            if (File.Exists(Common.TERM_CONFIG))
            {
                string myXml = File.ReadAllText(Common.TERM_CONFIG);
                
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(myXml);

                XmlReader myXmlReader = XmlReader.Create(new StringReader(xmlDoc.OuterXml));
                

                Common.dsTerminals.ReadXml(myXmlReader);
                if (Common.dsTerminals.Tables.Count > 0)
                {
                    for (int i = 0; i < Common.dsTerminals.Tables[0].Rows.Count; i++)
                    {
                        this.dgvTermialList.Rows.Add(Common.dsTerminals.Tables[0].Rows[i]["终端名称"].ToString(), Common.dsTerminals.Tables[0].Rows[i]["IP"].ToString(),
                            Common.dsTerminals.Tables[0].Rows[i]["MAC"].ToString(), Common.dsTerminals.Tables[0].Rows[i]["升级标志"].ToString(),
                            Common.dsTerminals.Tables[0].Rows[i]["备注"].ToString(), Common.dsTerminals.Tables[0].Rows[i]["在线时间"].ToString(),"关机");
                        dgvTermialList.Rows[i].Cells["开机状态"].Style.ForeColor = Color.Red;
                    }
                    return;
                }
            }

            DataTable dt = new DataTable();
            dt.Columns.Add("终端名称");
            dt.Columns.Add("IP");
            dt.Columns.Add("MAC");
            dt.Columns.Add("升级标志");
            dt.Columns.Add("备注");
            dt.Columns.Add("在线时间");                
            // WriteXml uses the DataSetName as the root element and the TableName for each row
            // element, so the saved file uses TerminalList and Term.
            dt.TableName = "Term";
            Common.dsTerminals.DataSetName = "TerminalList";
            // An empty table makes SaveTerminalList write nothing until the first terminal is
            // added.
            Common.dsTerminals.Tables.Add(dt);
        }
        private void ShowTip(string message)
        {
            // No new tip opens while one is shown or once a real exit has begun.
            if (tipForm == null && !isRealExit)
            {
                tipForm = new frmTip(message);
                tipForm.OnCloseTip += new frmTip.CloseTipHandle(tipForm_OnCloseTip);
                tipForm.Show(this);
            }
        }

        private void tipForm_OnCloseTip()
        {
            // Clearing the field lets the next update notice open a new tip.
            tipForm = null;
        }

        private void RealExit()
        {
            // Both services are stopped before the final save, which isFinallySave turns into the
            // permission-resetting save.
            hc.Stop();
            hs.Stop();
            isFinallySave = true;
            SaveTerminalList();
            // Set before Application.Exit so FormClosing lets the form close.
            isRealExit = true;
            //先从托盘移除图标，消息循环结束后图标的终结器移除不了，程序不能退出
            notifyIcon1.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// The number of terminals currently shown in the grid.
        /// </summary>
        public int GetTermCount() {  return dgvTermialList.Rows.Count; }

        private void DisplayStatusInfo(string message)
        {
            // Item 0 is the status strip's only label.
            this.statusStrip1.Items[0].Text = message;
        }

        private void AddNewRowToGrid(DataGridViewRow dgvr)
        {
            dgvTermialList.Rows.Add(dgvr);
        }

        /// <summary>
        /// Runs on a background thread, switching the tray icon every 500 ms through Downloading0,
        /// 1, 2, 0 and so on until isDownloading is cleared.
        /// </summary>
        private void DisplayDownloadingIcon()
        {
            while (isDownloading)
            {
                if (downloadingIconID >= 3)
                    downloadingIconID = 0;
                this.notifyIcon1.Icon = this.rm.GetObject("Downloading" + downloadingIconID.ToString()) as Icon;
                downloadingIconID++;
                Thread.Sleep(500);
                Application.DoEvents();
            }
        }

        private void StartDownloadingIcon()
        {
            isDownloading = true;
            // Each call starts its own animation thread.
            Thread t = new Thread(new ThreadStart(DisplayDownloadingIcon));
            t.IsBackground = true;//退出时图标线程不能阻止程序结束
            t.Start();
        }

        private void StopDownloadingIcon()
        {
            isDownloading = false;
            // The default icon replaces both the animation and the Error icon that hs_OnError may
            // have set.
            this.notifyIcon1.Icon = this.rm.GetObject("Default") as Icon;
        }

        /// <summary>
        /// Marks each selected row 允许 in the grid; SaveList then copies the 升级标志 of every grid row
        /// into the table row at the same position. With no selection only a warning is shown.
        /// </summary>
        private void tsmiAllow_Click(object sender, EventArgs e)
        {
            if (dgvTermialList.SelectedRows.Count > 0)
            {
                for (int i = 0; i < dgvTermialList.SelectedRows.Count; i++)
                {
                    dgvTermialList.SelectedRows[i].Cells["升级标志"].Value = "允许";
                    Common.dsTerminals.Tables[0].Rows[i]["升级标志"] = dgvTermialList.SelectedRows[i].Cells["升级标志"].Value;
                }
                SaveList();
                MessageBox.Show("升级标志设置成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("当前未选择终端！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The designer hides this menu item, so this handler runs only if the item is made
        /// visible. Each table row is removed at its grid row's current index before the grid row
        /// goes, so positions stay matched.
        /// </summary>
        private void timiDEL_Click(object sender, EventArgs e)
        {
            if (dgvTermialList.SelectedRows.Count > 0)
            {
                if (MessageBox.Show("确认删除选择的终端吗？", "删除", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    foreach (DataGridViewRow dgvr in dgvTermialList.SelectedRows)
                    {
                        Common.dsTerminals.Tables[0].Rows.RemoveAt(dgvr.Index);//表格与终端列表按行号对应
                        dgvTermialList.Rows.Remove(dgvr);
                    }
                    MessageBox.Show("删除终端成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Does nothing on an empty grid; otherwise copies 升级标志 from each grid row to the table row
        /// with the same index.
        /// </summary>
        private void SaveList()
        {
            if (dgvTermialList.Rows.Count < 1) return;
            for (int i = 0; i < dgvTermialList.Rows.Count; i++)
            {
                Common.dsTerminals.Tables[0].Rows[i]["升级标志"] = dgvTermialList.Rows[i].Cells["升级标志"].Value;
            }
        }

        /// <summary>
        /// Same steps as tsmiAllow_Click, setting 不允许 instead.
        /// </summary>
        private void tsmiDontAllow_Click(object sender, EventArgs e)
        {
            if (dgvTermialList.SelectedRows.Count > 0)
            {
                for (int i = 0; i < dgvTermialList.SelectedRows.Count; i++)
                {
                    dgvTermialList.SelectedRows[i].Cells["升级标志"].Value = "不允许";
                    Common.dsTerminals.Tables[0].Rows[i]["升级标志"] = dgvTermialList.SelectedRows[i].Cells["升级标志"].Value;
                }
                SaveList();
                MessageBox.Show("升级标志设置成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("当前未选择终端！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
