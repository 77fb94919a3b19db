/*
 * Serves update packages to terminals over HTTP through a small numbered command protocol. Start
 * runs Listen on a background thread, which accepts each request and queues ProcessRequest on the
 * thread pool; AnalyseReceiveData then dispatches on the cmd query value. A terminal first sends
 * its versions (MP_CURRVERSION) and gets a file list built from the saved policy file. It then
 * asks for one file's description (MP_REQUEST), which registers that file for its IP, and pulls
 * blocks by index (MP_NEXTWILLBEDATA) until it receives MP_OVER. Replies are structs turned into
 * bytes by Convertion.Struct2Bytes, and progress goes to the UI through OnRefreshTermList.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Data;
using System.Linq;

namespace JallaVio
{
    class HttpServer : IDisposable
    {
        /// <summary>
        /// Created on the first Listen and set back to null by Stop, so a later Start builds a new
        /// listener.
        /// </summary>
        protected HttpListener listener;
        /// <summary>
        /// Set once the listener has started; Stop clears it, which ends the accept loop.
        /// </summary>
        protected bool isStarted = false;

        public delegate void RefreshTerminalListHandler(object sender, HSArguments e);
        public delegate void OnErrorHandler(object sender, string message, bool dialog);
        public delegate void TermUpdateNoticeHandler(object sender, string message);

        public event RefreshTerminalListHandler OnRefreshTermList;
        public event OnErrorHandler OnError;
        public event TermUpdateNoticeHandler OnTermUpdateNotice;

        /// <summary>
        /// These locks make block reads and MD5 computations from concurrent request threads run
        /// one at a time.
        /// </summary>
        private object fileLock = new object();
        private object MD5FileLock = new object();

        public HttpServer()
        {
        }

        public void Dispose()
        {
            Stop();
        }

        public void Start()
        {
            // Without a local IP, nothing is started and the failure is reported only through
            // OnError.
            if (Common.GetLocalIP())
            {
                // Sets the pool limits to 700 worker and 1000 I/O completion threads, since every
                // request runs as a pool work item.
                ThreadPool.SetMaxThreads(700, 1000); //设置最大工作线程数     
                Thread thListener = new Thread(new ThreadStart(Listen));
                thListener.IsBackground = true;//Mono 下关闭后的 GetContext 不再返回，监听线程不能阻止程序退出
                thListener.Start();
            }
            else
            {
                // OnError is raised directly, so a handler must be attached before Start.
                OnError(this, "终端组件升级模块启动失败，请检查网卡工作是否正常，或IP地址设置是否正确", false);
            }
        }

        private void Listen()
        {
            // A second Listen while the listener is running returns at once.
            if (isStarted == true)
            {
                return;
            }

            try
            {
                if (listener == null)
                {
                    listener = new HttpListener();
                }

                listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                listener.Prefixes.Add(Common.LocalServerURL);

                listener.Start();
                isStarted = true;
            }
            catch (PlatformNotSupportedException)
            {
                //操作系统版本不支持或操作系统组件不完整
                OnError(this, "终端组件升级模块启动失败，可能的原因是操作系统版本不支持或操作系统组件不完整", false);
                return;
            }
            catch (Exception e)
            {
                //端口被占用、没有权限等，监听无法启动
                OnError(this, "终端组件升级模块启动失败，" + e.Message, false);
                return;
            }

            // Each accepted context is queued to the pool, so slow block reads do not delay
            // accepting. GetContext errors, including the one raised when Stop closes the
            // listener, are logged and the loop then re-checks isStarted.
            while (isStarted == true)
            {
                try
                {
                    if (listener != null)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessRequest), ctx);
                    }
                }
                catch (Exception e)
                {
                    LogWriter.WriteLog(LogWriter.LogTypeEnum.DEBUG_LOG, e.ToString());
                }
            }
        }

        private void ProcessRequest(object obj)
        {
            try
            {
                HttpListenerContext ctx = obj as HttpListenerContext;
                try
                {
                    AnalyseReceiveData(ctx);
                }
                finally
                {
                    //未应答的请求（本机请求、无效命令、文件描述失败等）也结束应答，不让终端等到超时
                    ctx.Response.Close();
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.DEBUG_LOG, e.ToString());
            }
        }

        /// <summary>
        /// Closing the listener makes the pending GetContext in Listen fail, and clearing isStarted
        /// then ends that loop; a second Stop does nothing because listener is already null.
        /// </summary>
        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
                isStarted = false;
            }
        }

        /// <summary>
        /// 接收数据以及发送数据，状态机的实现部分。
        /// </summary>
        /// <param name="ctx"></param>
        private void AnalyseReceiveData(HttpListenerContext ctx)
        {
            // Only nID is set and read, as the block index in the MP_NEXTWILLBEDATA case.
            Declare.ACK ack;
            byte[] sendData;

            HttpListenerRequest request = ctx.Request;
            HttpListenerResponse response = ctx.Response;

            string ipEndPoint = request.RemoteEndPoint.Address.ToString();

            // Requests from this machine get no body; ProcessRequest still closes the response.
            if (Common.IsLocalRequest(ipEndPoint))
            {
                return;//本地请求
            }

            // cmd must be a decimal integer, since a non-numeric value makes int.Parse throw and
            // ProcessRequest logs it. Values other than the three cases below produce an empty
            // response.
            string cmd = request.QueryString["cmd"];
            if (cmd == null || cmd == string.Empty)
            {
                return;
            }

            //write receive log
            LogWriter.WriteLog(LogWriter.LogTypeEnum.DEBUG_LOG, ((Declare.CmdDef)(int.Parse(cmd))).ToString());
            LogWriter.WriteLog(LogWriter.LogTypeEnum.DEBUG_LOG, request.Url.ToString());
            Declare.CmdDef retCmd = (Declare.CmdDef)(int.Parse(cmd));

            switch (retCmd)
            {
                #region 当终端发送当前版本信息请求更新时的处理
                case Declare.CmdDef.MP_CURRVERSION:
                    Declare.CURRVERSION mpCurrVersion = new Declare.CURRVERSION();
                    // sVersion holds "name;version" pairs joined by '|', e.g. "A;1.0|B;2.0"; a
                    // null value makes GetFileList throw before any reply is sent.
                    mpCurrVersion.sVersion = request.QueryString["sVersion"];
                    mpCurrVersion.sComputername = request.QueryString["sComputername"];
                    mpCurrVersion.sMac = request.QueryString["sMac"];

                    string iMp_ProductLists = GetFileList(ipEndPoint, mpCurrVersion);

                    LogWriter.WriteLog(LogWriter.LogTypeEnum.DEBUG_LOG, "文件列表：" + iMp_ProductLists);

                    if (!string.IsNullOrEmpty(iMp_ProductLists))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("注意：终端有新版本需要升级");
                        sb.AppendLine();
                        sb.AppendLine("终端名称：" + mpCurrVersion.sComputername);
                        sb.AppendLine();
                        sb.AppendLine("终 端 IP：" + ipEndPoint);
                        // The notice is raised whenever the policy lists anything for this
                        // terminal, even if the filter below then removes every entry.
                        OnTermUpdateNotice(this, sb.ToString());
                      

                        // A terminal whose row is not marked 允许 keeps only entries whose third
                        // field (install type) is "Hide". From
                        // "A;2.0;Hide;a.exe;/s;1;a.exe|B;3.0;Display;b.exe;;1;b.exe" only the A
                        // entry is kept.
                        if (!CheckTermCanUpdate(ipEndPoint))
                        {
                            string finalMp_ProductLists = null;

                            string[] arr = iMp_ProductLists.Split('|');
                            for (int i = 0; i < arr.Length; i++)
                            {
                                if (arr[i].Split(';')[2].Equals("Hide"))
                                {
                                    finalMp_ProductLists = finalMp_ProductLists + arr[i] + "|";
                                }
                            }
                            if (!string.IsNullOrEmpty(finalMp_ProductLists))
                            {
                                finalMp_ProductLists = finalMp_ProductLists.Substring(0, finalMp_ProductLists.Length - 1);
                            }

                            iMp_ProductLists = finalMp_ProductLists;
                        }
                        if (!string.IsNullOrEmpty(iMp_ProductLists))
                        {
                            Declare.FILELIST fileList;
                            fileList.cmd = (int)Declare.CmdDef.MP_FILELIST;
                            fileList.sFilelist = iMp_ProductLists.ToCharArray();
                            // The list goes in a fixed 255-character field: shorter lists are
                            // padded with '\0' and longer ones are cut at 255 characters.
                            Array.Resize<char>(ref fileList.sFilelist, 255);
                            sendData = Convertion.Struct2Bytes<Declare.FILELIST>(fileList);
                            Send(response, sendData);
                        }
                        else
                        {
                            //带有 升级标志为禁止 的终端的升级产品列表为空
                            Declare.ACK ack1;
                            // MP_REFUSE with nID 0 tells the terminal there is nothing it may
                            // fetch.
                            ack1.cmd = (int)Declare.CmdDef.MP_REFUSE;
                            ack1.nID = 0;
                            sendData = Convertion.Struct2Bytes<Declare.ACK>(ack1);
                            Send(response, sendData);
                        }
                    }
                    else
                    {
                        //已发送完所有升级包信息 或者 当前终端与服务器版本一致
                        Declare.ACK ack2;
                        ack2.cmd = (int)Declare.CmdDef.MP_REFUSE;
                        ack2.nID = 0;
                        sendData = Convertion.Struct2Bytes<Declare.ACK>(ack2);
                        Send(response, sendData);
                    }

                    // After the reply, the terminal is reported as Live with its names and
                    // versions joined by ';': "A;1.0|B;2.0" gives ProductName "A;B" and LowVersion
                    // "1.0;2.0". An entry without ';' throws at arr2[1] after the reply, so no
                    // Live event is raised.
                    HSArguments ex = new HSArguments();
                    ex.IP = ipEndPoint;
                    ex.ComputerName = mpCurrVersion.sComputername;
                    ex.Mac = mpCurrVersion.sMac;
                    ex.UpdateStatus = HSArguments.UpdateStatusEnum.Live;

                    string[] arr1 = mpCurrVersion.sVersion.Split('|');
                    for (int i = 0; i < arr1.Length; i++)
                    {
                        string[] arr2 = arr1[i].Split(';');
                        string productNameFromTerm = arr2[0];
                        string lowVersionFromTerm = arr2[1];

                        ex.ProductName = ex.ProductName + productNameFromTerm + ";";
                        ex.LowVersion = ex.LowVersion + lowVersionFromTerm + ";";
                    }

                    if (!string.IsNullOrEmpty(ex.ProductName))
                    {
                        ex.ProductName = ex.ProductName.Substring(0, ex.ProductName.Length - 1);
                    }
                    if (!string.IsNullOrEmpty(ex.LowVersion))
                    {
                        ex.LowVersion = ex.LowVersion.Substring(0, ex.LowVersion.Length - 1);
                    }
                    OnRefreshTermList(this, ex);//向界面发送消息，界面中实际闪动的图片并非本端发送，而是终端不断发送本端处理的结果。
                    break;
                #endregion

                #region 接收到终端请求一个文件的描述信息
                case Declare.CmdDef.MP_REQUEST:
                    Declare.REQUEST mpRequest = new Declare.REQUEST();
                    mpRequest.sProductName = request.QueryString["sProductName"];
                    mpRequest.sVersion = request.QueryString["sVersion"];
                    mpRequest.sFilename = request.QueryString["sFilename"];

                    // SendFileDescribe both replies and registers the file for this IP; if it
                    // fails, nothing is sent and the terminal gets an empty response.
                    SendFileDescribe(response, ipEndPoint, mpRequest);//传递返回的包大小、包数量等结构体信息
                    TermLowVersion iTlv = Common.GetTermLowVersion(ipEndPoint, mpRequest.sProductName);//向界面发送消息，描述终端升级信息
                    // The Ready event depends on the low-version record stored by GetFileList
                    // during MP_CURRVERSION; without that record no event is raised.
                    if (iTlv != null)
                    {
                        HSArguments ex1 = new HSArguments();
                        ex1.IP = ipEndPoint;
                        ex1.ComputerName = iTlv.ComputerName;
                        ex1.ProductName = mpRequest.sProductName;
                        ex1.LowVersion = iTlv.LowVersion;
                        ex1.HighVersion = mpRequest.sVersion;
                        ex1.UpdateStatus = HSArguments.UpdateStatusEnum.Ready;
                        OnRefreshTermList(this, ex1);
                    }

                    LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "向终端下发新版本 [终端IP："
                        + ipEndPoint + "   产品名称：" + mpRequest.sProductName + "   版本号：" + mpRequest.sVersion + "]");
                    break;
                #endregion

                #region 拆包传输
                case Declare.CmdDef.MP_NEXTWILLBEDATA:
                    // nID is the zero-based block index the terminal wants; a missing or
                    // non-numeric value throws and ProcessRequest logs it.
                    ack.nID = int.Parse(request.QueryString["nID"]);

                    // The entry registered by SendFileDescribe for this IP supplies the file and
                    // its block count; with no entry the response stays empty.
                    TermInfo tEntity = Common.GetTerm(ipEndPoint);

                    TermLowVersion tlv = tEntity != null ? Common.GetTermLowVersion(ipEndPoint, tEntity.ProductName) : null;
                    if (tEntity != null)
                    {
                        // Indexes 0 to PacketCount-1 return data and any higher index answers
                        // MP_OVER; with 3 blocks, requests 0, 1 and 2 get data and request 3 ends
                        // the transfer.
                        if (ack.nID < tEntity.PacketCount)
                        {
                            Declare.DATA data;
                            data.cmd = (int)Declare.CmdDef.MP_DATA;
                            // data.nPacketSize receives the count of real bytes, which is smaller
                            // than the block size only for the last block.
                            data.data = GetBlockFromFile(tEntity.FullFileName, ack.nID, out data.nPacketSize);
                            data.nID = ack.nID;

                            sendData = Convertion.Struct2Bytes<Declare.DATA>(data);
                        }
                        else//发送结束
                        {
                            Declare.ACK ack1;//在网络间传递时，结构体需要固定长度
                            ack1.cmd = (int)Declare.CmdDef.MP_OVER;
                            ack1.nID = 0;
                            sendData = Convertion.Struct2Bytes<Declare.ACK>(ack1);
                            LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "完成向终端： " + ipEndPoint + " 下发新版本 ["
                                + "产品名称：" + tEntity.ProductName + " 版本号：" + tEntity.HighVersion + "]");
                        }
                        Send(response, sendData);


                        if (tlv != null)
                        {
                            HSArguments args = new HSArguments();
                            args.IP = ipEndPoint;
                            args.ComputerName = tlv.ComputerName;
                            args.ProductName = tEntity.ProductName;
                            args.LowVersion = tlv.LowVersion;
                            args.HighVersion = tEntity.HighVersion;
                            // Status is Updating while blocks remain and Updated once MP_OVER has
                            // been sent.
                            if (ack.nID < tEntity.PacketCount)
                            {
                                args.UpdateStatus = HSArguments.UpdateStatusEnum.Updating;
                            }
                            else
                            {
                                args.UpdateStatus = HSArguments.UpdateStatusEnum.Updated;
                            }

                            OnRefreshTermList(this, args);

                        }
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// 以二进制流方式发送返回数据
        /// </summary>
        /// <param name="response"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private int Send(HttpListenerResponse response, byte[] data)
        {
            try
            {
                // An empty array writes nothing. Any exception, including a null array, returns 0
                // without being reported.
                if (data.Length > 0)
                {
                    Stream oStream = response.OutputStream;
                    response.ContentType = "application/octet-stream";
                    response.ContentLength64 = data.Length;
                    oStream.Write(data, 0, data.Length);
                    // Closing the output stream ends the body of the reply.
                    oStream.Close();
                }
                return data.Length;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取升级包的数据块
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="packetId"></param>
        /// <returns></returns>
        private byte[] GetBlockFromFile(string fileName, int packetId, out int realPacketSize)
        {
            try
            {
                lock (fileLock)
                {
                    // Each call opens its own read stream under the lock, so several terminals can
                    // be served from the same file.
                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    long fileLength = fs.Length;
                    // The new stream is at position 0, so seeking from Current lands at packetId *
                    // PACKETSIZE.
                    fs.Seek(packetId * Declare.PACKETSIZE, System.IO.SeekOrigin.Current);
                    BinaryReader reader = new BinaryReader(fs);
                    // With a block size of 1024 and a 2500-byte file, block 2 starts at 2048 and
                    // 452 bytes remain. So 452 bytes are read, the array is padded with zeros to
                    // 1024, and realPacketSize is 452.
                    if (Convert.ToInt32(fileLength - packetId * Declare.PACKETSIZE) < Declare.PACKETSIZE)//末尾部分
                    {
                        int realRead = Convert.ToInt32(fileLength - packetId * Declare.PACKETSIZE);
                        byte[] tempByte = new byte[realRead];
                        reader.Read(tempByte, 0, realRead);
                        Array.Resize<byte>(ref tempByte, Declare.PACKETSIZE);
                        realPacketSize = realRead;
                        reader.Close();
                        fs.Close();
                        return tempByte;
                    }
                    else
                    {
                        byte[] tempByte = new byte[Declare.PACKETSIZE];
                        reader.Read(tempByte, 0, Declare.PACKETSIZE);
                        realPacketSize = Declare.PACKETSIZE;
                        reader.Close();
                        fs.Close();
                        return tempByte;
                    }
                }
            }
            catch
            {
                // On any failure the block is empty and its real size is 0.
                realPacketSize = 0;
                return new byte[0];
            }
        }

        /// <summary>
        /// 向制定IP的终端发送升级包的传输方式等结构体数据
        /// </summary>
        /// <param name="response"></param>
        /// <param name="ip"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        private bool SendFileDescribe(HttpListenerResponse response, string ip, Declare.REQUEST request)
        {
            try
            {
                Declare.ACCEPT accept;
                byte[] data;

                string productName = request.sProductName;
                string version = request.sVersion;
                string fileName = request.sFilename;

                // Product, version and file name come straight from the query, so the combined
                // path must resolve under DOWNLOAD_TERM_ROOT; any other path returns false and
                // sends nothing.
                string fullFileName = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Common.DOWNLOAD_TERM_ROOT, productName), version), fileName);
                if (!IsInsideFolder(Common.DOWNLOAD_TERM_ROOT, fullFileName))
                {
                    return false;
                }
                FileInfo fileInfo = new FileInfo(fullFileName);
                // The block count rounds up: with a block size of 1024, a 2500-byte file has 2
                // full blocks and 452 bytes left over, so 3. A missing file throws from Length,
                // and the catch turns that into false.
                int packetCount = Convert.ToInt32(fileInfo.Length / Declare.PACKETSIZE);//引发分块传输，若传输不成功则重传结构体
                if (fileInfo.Length % Declare.PACKETSIZE > 0)
                {
                    packetCount++;
                }

                accept.cmd = (int)Declare.CmdDef.MP_ACCEPT;
                accept.nFileLength = fileInfo.Length;
                accept.nPacketCount = packetCount;
                accept.nPacketSize = Declare.PACKETSIZE;
                accept.nTimes = 0;
                // The file name is padded or cut to 255 characters and the MD5 to 32. GetMD5
                // returns 32 hex characters, or an empty string that becomes 32 '\0' characters.
                accept.sFilename = fileInfo.Name.ToCharArray();
                accept.sMD5 = GetMD5(fileInfo.FullName).ToCharArray();

                Array.Resize<char>(ref accept.sFilename, 255);
                Array.Resize<char>(ref accept.sMD5, 32);

                data = Convertion.Struct2Bytes<Declare.ACCEPT>(accept);
                //若终端请求一个升级文件是就发送这个升级文件的描述数据，若在接收和请求期间服务器端执行了升级包刷新，则再次请求时其数据大小，偏移位置等信息都会发生改变

                Common.RemoveTerm(ip);//移除列表中的这个IP，但实际上在接收完成后已经会移除，这里应该是防止没有传输完成，而又发生一次描述请求的情况

                ////加入内存管理对象中
                Common.Add2Terms(ip, fullFileName, accept, request);

                // The reply is sent only after the file is registered, so the terminal's first
                // block request finds the entry.
                Send(response, data);

                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 判断路径是否位于指定目录之下
        /// </summary>
        /// <param name="baseFolder"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // GetFullPath resolves '..' segments, so a path that climbs out of the root is
            // compared in its resolved form; an empty base means the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a sibling such as "C:\root2\f" from matching the base
            // "C:\root".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // The prefix comparison ignores case.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取文件对应的MD5码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetMD5(string fileName)
        {
            // BitConverter gives dashed hex pairs, and removing the dashes leaves 32 upper-case
            // characters. Any read failure returns an empty string instead of throwing.
            lock (MD5FileLock)
            {
                try
                {
                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    byte[] md5byte = md5.ComputeHash(fs);
                    fs.Close();
                    return BitConverter.ToString(md5byte).Replace("-", "");
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 获取对应IP终端的要升级的文件列表
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="currVersion"></param>
        /// <returns></returns>
        private string GetFileList(string ip, Declare.CURRVERSION currVersion)
        {
            string productNameAndVersionList = currVersion.sVersion;
            string computerName = currVersion.sComputername;
            string fileLst = null;
            // Each terminal entry must be "name;version"; an entry without ';' makes arr1[1]
            // throw.
            string[] arr = productNameAndVersionList.Split('|');
            for (int i = 0; i < arr.Length; i++)//循环终端的产品和版本（终端共有几个产品循环几次）
            {
                string[] arr1 = arr[i].Split(';');
                string productName = arr1[0];
                string nowVersion = arr1[1];
                // The policy file is re-read for every terminal product. If it cannot be loaded,
                // the whole list is dropped and null is returned, which the caller answers with
                // MP_REFUSE.
                DataTable dtUpdatePolicy = Common.EncXmlFileToDataTable(Common.POLICY_FILE);
                if (dtUpdatePolicy == null)
                {
                    return null;
                }

                //针对每一个要升级的产品，进行检查，判断是否应该进行升级
                for (int j = 0; j < dtUpdatePolicy.Rows.Count; j++)
                {
                    string policyProductName = dtUpdatePolicy.Rows[j]["ProductName"].ToString();
                    string productType = dtUpdatePolicy.Rows[j]["ProductType"].ToString();
                    string lowVersion = dtUpdatePolicy.Rows[j]["LowVersion"].ToString();
                    string highVersion = dtUpdatePolicy.Rows[j]["HighVersion"].ToString();
                    string fileUrl = dtUpdatePolicy.Rows[j]["FileUrl"].ToString();
                    string executeFileName = dtUpdatePolicy.Rows[j]["ExecuteFileName"].ToString();
                    string parameter = dtUpdatePolicy.Rows[j]["Parameter"].ToString();
                    string installType = dtUpdatePolicy.Rows[j]["InstallType"].ToString();

                    //判断是否在待更新列表中(终端没有网页浏览器，这里只判断终端产品内容)
                    if (productType.Equals("Term") && policyProductName.Equals(productName) && Common.IsInLowVersion(lowVersion, nowVersion))
                    {
                        string[] fileUrls = fileUrl.Split(';');

                        // For URLs ending in f1 and f2 this builds "A;2.0;Hide;a.exe;/s;2;f1,f2".
                        // The count is the number of URLs and the names come from
                        // Common.GetFileName.
                        fileLst = fileLst + policyProductName + ";" + highVersion + ";" + installType + ";" + executeFileName + ";" + parameter
                                                + ";" + fileUrls.Length.ToString() + ";";
                        for (int k = 0; k < fileUrls.Length; k++)//可能会有多个包文件
                        {
                            fileLst = fileLst + Common.GetFileName(fileUrls[k]) + ",";
                        }
                        // The last ',' is cut and '|' appended, and the final '|' is cut after the
                        // outer loop.
                        fileLst = fileLst.Substring(0, fileLst.Length - 1);
                        fileLst = fileLst + "|";

                        // The terminal's current version is stored per IP and product, so later
                        // MP_REQUEST and block events can report it.
                        Common.RemoveTermLowVersion(ip, productName);//先移除对应本IP终端上的产品
                        Common.Add2TermLowVersions(ip, computerName, productName, nowVersion);//再将终端最新的信息加入内存管理对象中
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(fileLst))
            {
                fileLst = fileLst.Substring(0, fileLst.Length - 1);
            }
            return fileLst;
        }

        /// <summary>
        /// 检查终端是否可以升级
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private bool CheckTermCanUpdate(string ip)
        {
            // Only the first row with this IP decides: true if its 升级标志 column equals 允许, false
            // otherwise. An IP with no row returns true.
            for (int i = 0; i < Common.dsTerminals.Tables[0].Rows.Count; i++)
            {
                if (Common.dsTerminals.Tables[0].Rows[i]["IP"].ToString().Equals(ip))
                {
                    if (Common.dsTerminals.Tables[0].Rows[i]["升级标志"].ToString().Equals("允许"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
