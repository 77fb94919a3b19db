/*
 * Polls an update server on a five-minute timer, downloads any packages its policy lists for this
 * site, and installs the site ones. The timer handler stops the timer and reports the locally
 * known product versions to the server. It parses the reply into a policy table and calls
 * CompareToCurrVersion, which downloads site and terminal packages and passes the site ones to
 * Install. Each status change goes to listeners through OnFoundHighVersion. The reply is saved as
 * the policy file that HttpServer.GetFileList reads, and Start must be called before any scan
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Timers;
using System.Data;
using System.Windows.Forms;

namespace JallaVio
{
    class HttpClient : IDisposable
	{
        public delegate void FoundHighVersionHandler(object sender, HCArguments e);
        /// <summary>
        /// The scan raises this event directly at every step, so a handler must be attached before
        /// Start.
        /// </summary>
        public event FoundHighVersionHandler OnFoundHighVersion;
       
        /// <summary>
        /// Encrypted with Crypto.Encrypt and sent as the Key query value of every scan request, so
        /// it must be set before the first tick.
        /// </summary>
        private string siteId;
        private frmManager owner;

        private System.Timers.Timer ScanUpdateTimer = new System.Timers.Timer();
        WebClient wc = new WebClient();

        public HttpClient(frmManager owner)
		{
            this.owner = owner;

            // 5 * 60 * 1000 = 300000 ms, so a scan runs every five minutes; the first one comes
            // one full interval after Start, not at once.
            ScanUpdateTimer.Interval = 5 * 60 * 1000;
            // With no SynchronizingObject set, Elapsed runs on a thread-pool thread, so the
            // handler and every event it raises run off the UI thread.
            ScanUpdateTimer.Elapsed += ScanUpdateTimer_Elapsed;
        }

        /// <summary>
        /// The timer is stopped before it and the WebClient are disposed; a scan already running is
        /// not waited for.
        /// </summary>
        public void Dispose()
        {
            this.ScanUpdateTimer.Stop();
            this.ScanUpdateTimer.Dispose();
            wc.Dispose();
        }

        public string SiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }                        

        public void Start()
        {
            this.ScanUpdateTimer.Start();         
        }

        public void Stop()
        {
            this.ScanUpdateTimer.Stop();
        }

        /// <summary>
        /// 定时扫描更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ScanUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {          
            // The timer auto-resets, so it is stopped for the whole scan and restarted in finally;
            // this keeps a slow download or install from overlapping the next tick.
            ScanUpdateTimer.Stop();

            HCArguments ex = new HCArguments();

            try
            {
                //获取待更新的产品列表
                SiteProduct[] iProduct = Common.GetSiteProducts();
                // Starts as null and concatenation onto null yields the text. For site product A
                // at 1.0 and terminal product B at 2.0, the loops build "[A]:1.0 [B]:2.0 " and the
                // trim below drops the last space; with no products it stays null and the trim is
                // skipped.
                string iProducts = null;
                for (int i = 0; i < iProduct.Length; i++)
                {
                    iProducts += "[" + iProduct[i].Name + "]:" + iProduct[i].Version + " ";
                }

                // Terminal versions come from the in-memory record that Common.UpdateTermVerInfo
                // updates after terminal downloads; null means none are known.
                List<TermInfo> lstTermProducts = Common.GetTermProducts();
                if (lstTermProducts != null)
                {
                    foreach (TermInfo ti in lstTermProducts)
                    {
                        iProducts += "[" + ti.ProductName + "]:" + ti.HighVersion + " ";
                    }
                }

                if (!string.IsNullOrEmpty(iProducts))
                {
                    iProducts = iProducts.Substring(0, iProducts.Length - 1);
                }

                ex.Status = HCArguments.StatusEnum.Scanning;
                OnFoundHighVersion(this, ex);

                // 从URL读取更新策略
                using (StreamReader sr = new StreamReader(WebRequest.Create(Common.SiteServerURL + "?Key=" + Crypto.Encrypt(siteId) + "&v=" + iProducts + "&os=" + Common.GetOSVersion()).GetResponse().GetResponseStream()))
                {
                    // An empty reply body skips parsing and saving, so the previous policy file
                    // stays in use; an HTTP error status throws from GetResponse instead and
                    // reaches the catch below.
                    if (!sr.EndOfStream)
                    {
                        string siteResult = sr.ReadToEnd();
                        DataTable dtUpdatePolicy = Common.EncXmlStringToDataTable(siteResult);

                        // The reply is saved only after CompareToCurrVersion returns. A failed
                        // download throws past this line and leaves the old policy file, so
                        // terminals keep being offered the old entries.
                        if (dtUpdatePolicy != null)
                        {
                            // 确定是否更新
                            CompareToCurrVersion(dtUpdatePolicy);
                       
                            // 保存策略文件
                            File.WriteAllText(Common.POLICY_FILE, siteResult);
                        
                        }

                        // On success None is raised here and raised again in finally.
                        ex.Status = HCArguments.StatusEnum.None;
                        OnFoundHighVersion(this, ex);
                    }
                }

            }
            catch (Exception err)
            {
                // Any exception ends the whole scan, including a failed download or a second
                // qualifying site row with the same product name; listeners receive the message
                // and the site log records it.
                ex.Status = HCArguments.StatusEnum.Error;
                ex.ErrorMsg = err.Message;
                OnFoundHighVersion(this, ex);
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, err.Message);
            }
            finally
            {
                // The timer restarts whatever happened, so the next scan comes one interval after
                // this one ends. After an error, the final None is withheld so that Error is the
                // last status raised.
                ScanUpdateTimer.Start();
                if (ex.Status != HCArguments.StatusEnum.Error)
                {
                    ex.Status = HCArguments.StatusEnum.None;
                    OnFoundHighVersion(this, ex);
                }
            }
        }

        /// <summary>
        /// 比较产品当前版本是否在待更新列表中
        /// </summary>
        /// <param name="dtUpdatePolicy">待更新列表</param>
        private void CompareToCurrVersion(DataTable dtUpdatePolicy)
        {
            // Site products whose package is complete on disk, keyed by product name;
            // Dictionary.Add throws if a second qualifying site row has the same name.
            Dictionary<string, SiteInstallVersion> siteReadyToUpdateFileList = new Dictionary<string, SiteInstallVersion>();

            // Each policy row describes one product; indexing a column name missing from the table
            // throws.
            for (int i = 0; i < dtUpdatePolicy.Rows.Count; i++)
            {
                string productName = dtUpdatePolicy.Rows[i]["ProductName"].ToString();
                string productType = dtUpdatePolicy.Rows[i]["ProductType"].ToString();
                string lowVersion = dtUpdatePolicy.Rows[i]["LowVersion"].ToString();
                string highVersion = dtUpdatePolicy.Rows[i]["HighVersion"].ToString();
                string fileUrl = dtUpdatePolicy.Rows[i]["FileUrl"].ToString();
                string executeFileName = dtUpdatePolicy.Rows[i]["ExecuteFileName"].ToString();
                string parameter = dtUpdatePolicy.Rows[i]["Parameter"].ToString();
                string installtype = dtUpdatePolicy.Rows[i]["InstallType"].ToString();

                string saveFileFullPath = null;
                string saveFileName = null;
                string saveFileFullPaths = null;

                //通知界面显示正在比较
                HCArguments args = new HCArguments();
                // One args object is reused for every status raised for this row, so listeners
                // receive the same instance with a changed Status.
                args.ProductType = productType;
                args.LowVersion = lowVersion;
                args.HighVersion = highVersion;
                args.ProductName = productName;


                // Matching is exact and case-sensitive: rows whose type is neither "Site" nor
                // "Term" are ignored.
                if (productType.Equals("Site"))
                {
                    ProductInfo pi = new ProductInfo();
                    // Site products that fail to load or fail to report their installed version
                    // are skipped without any download.
                    if (pi.LoadProduct(productName))
                    {
                        args.Status = HCArguments.StatusEnum.Comaparing;
                        OnFoundHighVersion(this, args);

                        StringBuilder sbCurrVersion = new StringBuilder();
                        if (pi.SoftGetVersion(out sbCurrVersion, 255, false))
                        {
                            if (Common.IsInLowVersion(lowVersion, sbCurrVersion.ToString()))//当前版本在区间范围内，此处取当前版本号
                            {
                                // Packages go to DOWNLOAD_SITE_ROOT\<product>\<high version>.
                                // Install rebuilds the same path to run and delete them, so both
                                // places must change together.
                                saveFileFullPath = System.IO.Path.Combine(System.IO.Path.Combine(Common.DOWNLOAD_SITE_ROOT, productName), highVersion);
                                Directory.CreateDirectory(saveFileFullPath);

                                bool bProductReadyToUpdate = false;

                                // Split always returns at least one element, so saveFileFullPaths
                                // holds at least one path by the time it is trimmed below.
                                string[] fileUrls = fileUrl.Split(';');

                                for (int j = 0; j < fileUrls.Length; j++)//可能一个包有两个文件（client和server）
                                {
                                    saveFileName = System.IO.Path.Combine(saveFileFullPath, Common.GetFileName(fileUrls[j]));
                                    // Every path is recorded, including files skipped below as
                                    // already complete, so Install gets the whole package; two
                                    // URLs give "<dir>\a;<dir>\b;" before the trailing ';' is cut.
                                    saveFileFullPaths = saveFileFullPaths + saveFileName + ";";

                                    // An existing file is kept only if its checksum equals the
                                    // server's. Otherwise it is deleted, which File.Move below
                                    // also needs because it fails when the target exists.
                                    if (File.Exists(saveFileName))
                                    {
                                        if (CompareFileVerifySum(saveFileName,fileUrls[j]))
                                        {                                           
                                          continue;//本地已存在该包，跳过不更新
                                        }
                                        else
                                        {
                                            File.Delete(saveFileName);//若下载包不完整，则删除
                                        }
                                    }                                   

                                    LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "发现服务器端新版本 [ 产品名称：" + productName + "   版本号：" + highVersion + "   文件名：" + Common.GetFileName(fileUrls[j]) + " ]");
                                    args.Status = HCArguments.StatusEnum.DownLoading;
                                    OnFoundHighVersion(this, args);
                                    LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "开始下载。。。。。。");
                                    // The file is downloaded into DOWNLOAD_TEMP and then moved, so
                                    // it appears in the package directory only after its download
                                    // has finished.
                                    wc.DownloadFile(new Uri(fileUrls[j]), System.IO.Path.Combine(Common.DOWNLOAD_TEMP, Common.GetFileName(fileUrls[j])));
                                    File.Move(System.IO.Path.Combine(Common.DOWNLOAD_TEMP, Common.GetFileName(fileUrls[j])), saveFileName);

                                    // Set only when at least one file was actually downloaded. A
                                    // package that was already complete raises no DownLoaded
                                    // status but is still queued for Install below.
                                    bProductReadyToUpdate = true;
                                    LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "下载完成。。。。。。");
                                }
                                if (bProductReadyToUpdate)
                                {
                                    args.Status = HCArguments.StatusEnum.DownLoaded;
                                    OnFoundHighVersion(this, args);
                                }

                                saveFileFullPaths = saveFileFullPaths.Substring(0, saveFileFullPaths.Length - 1);

                                siteReadyToUpdateFileList.Add(productName, new SiteInstallVersion(productName, productType, highVersion, executeFileName, parameter, installtype, saveFileFullPaths));
                            }
                        }
                    }
                }
                else if (productType.Equals("Term"))
                {
                    // Holds only files downloaded in this scan; files skipped as already complete
                    // are not passed to UpdateTermVerInfo.
                    List<TermInfo> lstTermVerInfo = new List<TermInfo>();
                    args.Status = HCArguments.StatusEnum.Comaparing;
                    OnFoundHighVersion(this, args);
                    //通知界面描述观察终端当前版本与服务器端更新范围
                    if (CompareTermVersion(productName, lowVersion))
                    {
                        saveFileFullPath = System.IO.Path.Combine(System.IO.Path.Combine(Common.DOWNLOAD_TERM_ROOT, productName), highVersion);
                       
                        if (!Directory.Exists(saveFileFullPath))
                        {
                            Directory.CreateDirectory(saveFileFullPath);
                        }

                        bool bTermReadyToUpdate = false;

                        string[] fileUrls = fileUrl.Split(';');

                        for (int j = 0; j < fileUrls.Length; j++)//可能一个包有两个文件
                        {
                            saveFileName = System.IO.Path.Combine(saveFileFullPath, Common.GetFileName(fileUrls[j]));

                            if (File.Exists(saveFileName))
                            {
                                if (CompareFileVerifySum(saveFileName, fileUrls[j]))
                                {
                                    continue;//本地已存在该包，跳过不更新
                                }
                                else
                                {
                                    File.Delete(saveFileName);
                                }
                            }                           

                            LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "发现终端新版本 [ 产品名称：" + productName + "   版本号：" + highVersion + "   文件名：" + Common.GetFileName(fileUrls[j]) + " ]");
                            args.Status = HCArguments.StatusEnum.DownLoading;
                            OnFoundHighVersion(this, args);
                            LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "开始下载。。。。。。");
                          
                            wc.DownloadFile(new Uri(fileUrls[j]), System.IO.Path.Combine(Common.DOWNLOAD_TEMP, Common.GetFileName(fileUrls[j])));
                            // Copy with overwrite followed by deleting the temporary file, so an
                            // existing target does not stop this step.
                            File.Copy(System.IO.Path.Combine(Common.DOWNLOAD_TEMP, Common.GetFileName(fileUrls[j])), saveFileName, true);
                            File.Delete(System.IO.Path.Combine(Common.DOWNLOAD_TEMP, Common.GetFileName(fileUrls[j])));

                            bTermReadyToUpdate = true;
                            LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "下载完成。。。。。。");

                            TermInfo ti = new TermInfo();
                            ti.ProductName = productName;
                            ti.HighVersion = highVersion;
                            ti.FileName = Path.GetFileName(saveFileName);
                            ti.FullFileName = saveFileName;
                            lstTermVerInfo.Add(ti);
                        }
                        if (bTermReadyToUpdate)
                        {
                            args.Status = HCArguments.StatusEnum.DownLoaded;
                            OnFoundHighVersion(this, args);
                            // For UpgSvr the installer run is saveFileName, which after the loop
                            // is the package's last file; the scan blocks until that process
                            // exits.
                            if (productName.Equals("UpgSvr", StringComparison.OrdinalIgnoreCase))//升级服务安装
                            {
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "UpgSvr开始安装。。。。。。");
                                System.Diagnostics.Process.Start(saveFileName, parameter).WaitForExit();
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "UpgSvr安装结束。。。。。。");
                            }
                            //更新内存版本                    
                            Common.UpdateTermVerInfo(lstTermVerInfo);
                            LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "记录终端版本信息完成。。。。。。");
                        }
                    }
                }
            }

            // Runs once after every row is handled, even when no site product qualified; an empty
            // dictionary does nothing.
            Install(siteReadyToUpdateFileList);
        }

        /// <summary>
        /// 比较终端产品内存版本是否在待更新列表中
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="lowVersion"></param>
        /// <returns></returns>
        private bool CompareTermVersion(string productName, string lowVersion)
        {
            //比较内存产品版本更符合逻辑
            List<TermInfo> termProducts = Common.GetTermProducts();
            // Returns true (download) unless every in-memory record of this product is outside the
            // low-version range and its file still exists. No list at all means nothing is known,
            // so the answer is true.
            if (termProducts == null)
            {
                return true;
            }
            bool hasProduct = false;
            foreach (TermInfo ti in termProducts)
            {
                if (ti.ProductName.Equals(productName))
                {
                    hasProduct = true;
                    if (Common.IsInLowVersion(lowVersion, ti.HighVersion))//内存版本在区间范围内
                    {
                        return true;
                    }
                    else//内存版本不在区间范围内，判断该产品文件是否存在
                    {
                        if (!File.Exists(ti.FullFileName))
                        {
                            return true;//该产品文件不存在，允许下载
                        }
                    }
                }
            }
            if (!hasProduct)
            {
                return true;//内存无该产品记录，允许下载
            }

            return false;
        }

        /// <summary>
        /// 安装
        /// </summary>
        /// <param name="siteReadyToUpdateFileList"></param>
        private void Install(Dictionary<string, SiteInstallVersion> siteReadyToUpdateFileList)
        {
            // The first exception stops the remaining installs and is only logged here, so the
            // scan handler never sees install failures.
            try
            {
                foreach (KeyValuePair<string, SiteInstallVersion> kvp in siteReadyToUpdateFileList)
                {
                    ProductInfo pi = new ProductInfo();
                    if (pi.LoadProduct(kvp.Value.ProductName))
                    {
                        // When SoftCanSetup is false, the package directory is left in place and
                        // nothing runs for this product.
                        if (pi.SoftCanSetup())
                        {
                            string saveFileFullPath = System.IO.Path.Combine(System.IO.Path.Combine(Common.DOWNLOAD_SITE_ROOT, kvp.Value.ProductName), kvp.Value.HighVersion);
                            // InstallType is matched exactly: "Hide" installs without prompting,
                            // "Display" shows a modal message first, and any other value installs
                            // nothing.
                            if (kvp.Value.InstallType.Equals("Hide"))
                            {
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "开始安装场所端新版本 [ 产品名称："
                                    + kvp.Value.ProductName + " 版本号：" + kvp.Value.HighVersion + " ]");                              

                                // Runs the package executable with its parameter and blocks until
                                // it exits. The package directory is then deleted, so a later scan
                                // downloads the package again if the version still qualifies.
                                System.Diagnostics.Process.Start(System.IO.Path.Combine(saveFileFullPath, kvp.Value.ExecuteFileName), kvp.Value.Parameter).WaitForExit();

                                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "安装结束。。。。。。");
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "删除原始升级文件以及目录。。。。。。" + saveFileFullPath);
                                Directory.Delete(saveFileFullPath, true);
                            }
                            else if (kvp.Value.InstallType.Equals("Display"))
                            {                                
                                // The message box blocks this timer thread until OK is pressed,
                                // and the timer stays stopped meanwhile.
                                MessageBox.Show("发现有新版本需要更新，请先关闭计费中心，以免造成不必要的损失，点击确定后开始安装！", "iKeeper 在线升级程序", MessageBoxButtons.OK, MessageBoxIcon.Information);
                             
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "开始安装场所端新版本 [ 产品名称："
                                 + kvp.Value.ProductName + " 版本号：" + kvp.Value.HighVersion + " ]");

                                System.Diagnostics.Process.Start(System.IO.Path.Combine(saveFileFullPath, kvp.Value.ExecuteFileName), kvp.Value.Parameter).WaitForExit();

                               
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "安装结束。。。。。。");
                                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "删除原始升级文件以及目录。。。。。。" + saveFileFullPath);
                                Directory.Delete(saveFileFullPath, true);
                               
                            }
                        }
                    }
                }
                // Site version info is refreshed whenever any product was queued, even if none was
                // installed.
                if (siteReadyToUpdateFileList.Count > 0)
                {
                    Common.UpdateSiteVerInfo(null, null);//更新本地场所版本信息             
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "执行安装时失败！ 异常： " + e.Message);
            }
        }

        /// <summary>
        /// 比较本地包与服务器端包的校验值
        /// </summary>
        /// <param name="localfile"></param>
        /// <param name="remoteFile"></param>
        /// <returns></returns>
        private bool CompareFileVerifySum(string localfile,string remoteFile)
        {
          
            // The whole local file is read into memory to compute its checksum with
            // Common.GetVerifySum.
            string localVerifySum = Common.GetVerifySum(File.ReadAllBytes(localfile));

            // The server receives the remote URL as the file query value and returns the expected
            // checksum. The reply must equal the local value exactly, with the same case and no
            // extra whitespace.
            string responseString = wc.DownloadString(Common.SiteServerURL + "?file=" + remoteFile);

            return localVerifySum.Equals(responseString);

        }
    }
}
