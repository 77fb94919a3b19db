/*
 * Drives a running frmManager as if terminals were talking to it over HTTP, and checks its
 * replies, grid rows, saved list and tray icon. The constructor writes a policy, registers a
 * terminal package and then shows a form. Each test sends queries from loopback addresses through
 * Send, and pumps UI messages in WaitFor until the grid reflects the request. The grid,
 * Common.dsTerminals and Common.TERM_CONFIG are checked against each other. Menu and timer
 * handlers are called by reflection through Invoke, after CloseMessageBoxes has been started.
 * Dispose stops the form's hc and hs fields before disposing the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using JallaVio;
using Xunit;

namespace SiteUpdater.Tests
{
    public class TerminalTests : Site
    {
        const string Report = "cmd=1&sVersion=Clisvc;1.0.0.0&sComputername=PC01&sMac=00-11-22-33-44-55";
        readonly frmManager form;
        /// <summary>
        /// One full packet plus 1000 bytes, so the transfer test expects the package split into
        /// exactly two packets.
        /// </summary>
        readonly byte[] package = new byte[Declare.PACKETSIZE + 1000];

        public TerminalTests()
        {
            // Reset before the form starts, so rows left over from another test are not shown.
            Common.dsTerminals = new DataSet();
            Common.XmlStringToEncXmlFile(Common.POLICY_FILE, File.ReadAllText(Path.Combine(Application.StartupPath, "Policy.xml")));
            // The fixed seed gives the same package bytes on every run, so the MD5 and byte
            // comparisons are repeatable.
            new Random(7).NextBytes(package);
            Directory.CreateDirectory(Path.GetDirectoryName(TermPackage));
            File.WriteAllBytes(TermPackage, package);
            // 扫描后 TermUpdater.cfg 记录的终端产品，表格为它加上列
            Common.UpdateTermVerInfo(new List<TermInfo> { new TermInfo { ProductName = "Clisvc", HighVersion = "1.1.0.0", FileName = "Clisvc.pkg", FullFileName = TermPackage } });
            // The form is started last, after the policy, the package and the version info it
            // reads already exist.
            form = Start();
        }

        static frmManager Start()
        {
            frmManager started = new frmManager();
            started.Show();
            // Start returns only once the listener found in the form's hs field is listening, so
            // the first Send can connect.
            WaitFor(() => Field(Field(started, "hs"), "listener") is HttpListener listener && listener.IsListening);
            return started;
        }

        static void WaitFor(Func<bool> condition)
        {
            // This polls for at most 300 rounds of 10 ms, about three seconds, and pumps messages
            // each round. The final Assert fails the test if the condition never held.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// 终端从 127.0.0.2（或指定地址）发出请求，返回应答的字节；无应答时返回 null。
        /// 等待时处理界面消息：终端的报告在界面线程上处理
        /// </summary>
        static byte[] Send(string query, string from = "127.0.0.2")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Common.LocalServerURL + "?" + query);
            request.KeepAlive = false;
            // With a fresh connection group and no keep-alive, every request opens its own
            // connection. Because of this the bind delegate below applies to each request, and the
            // server sees the chosen source address.
            request.ConnectionGroupName = Guid.NewGuid().ToString();
            request.Timeout = 2000;
            // Binds the local end to the given loopback address with any port, which is how one
            // test plays several terminals.
            request.ServicePoint.BindIPEndPointDelegate = (point, remote, retry) => new IPEndPoint(IPAddress.Parse(from), 0);
            Task<byte[]> reply = Task.Run(() =>
            {
                try
                {
                    using (WebResponse response = request.GetResponse())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(ms);
                        return ms.ToArray();
                    }
                }
                catch (WebException)
                {
                    // A failed or timed-out request gives null, while a reply with an empty body
                    // gives an empty array.
                    return null;
                }
            });
            WaitFor(() => reply.IsCompleted);
            return reply.Result;
        }

        DataGridViewRow Row(string ip)
        {
            // Calling Equals on ip means rows whose IP cell is null are skipped without throwing.
            // The result is null when no row matches.
            return Grid(form, "dgvTermialList").Rows.Cast<DataGridViewRow>().FirstOrDefault(r => ip.Equals(r.Cells["IP"].Value));
        }

        static byte[] Ack(int cmd)
        {
            Declare.ACK ack;
            ack.cmd = cmd;
            ack.nID = 0;
            return Convertion.Struct2Bytes(ack);
        }

        static byte[] FileList(string list)
        {
            Declare.FILELIST fileList;
            fileList.cmd = 2;
            fileList.sFilelist = list.ToCharArray();
            // Pads the list to 255 chars, or cuts it to 255, as the struct expects.
            Array.Resize(ref fileList.sFilelist, 255);
            return Convertion.Struct2Bytes(fileList);
        }

        [Fact]
        public void ReportGetsFileListAndAddsRow()
        {
            // The fields follow the policy entry: name, HighVersion, InstallType, ExecuteFileName,
            // Parameter, 1 and the file name.
            Assert.Equal(FileList("Clisvc;1.1.0.0;Hide;Clisvc.pkg;;1;Clisvc.pkg"), Send(Report));

            WaitFor(() => Row("127.0.0.2") != null && Field(form, "tipForm") != null);
            DataGridViewRow row = Row("127.0.0.2");
            Assert.Equal("PC01|00-11-22-33-44-55|开机|1.0.0.0", string.Join("|", row.Cells["终端名称"].Value, row.Cells["MAC"].Value, row.Cells["开机状态"].Value, row.Cells["Clisvc"].Value));
            Assert.True((DateTime.Now - Convert.ToDateTime(row.Cells["在线时间"].Value)).TotalMinutes < 1);

            // A version above HighVersion gets Ack(5) instead of a file list.
            Assert.Equal(Ack(5), Send("cmd=1&sVersion=Clisvc;9.9.9.9&sComputername=PC02&sMac=00-11-22-33-44-66", "127.0.0.3"));
            // 1.0.0 只是 LowVersion 1.0.0.0 的一部分
            Assert.Equal(Ack(5), Send("cmd=1&sVersion=Clisvc;1.0.0&sComputername=PC03&sMac=00-11-22-33-44-77", "127.0.0.4"));

            // 再次报告刷新这一行，表格只在界面线程上修改
            row.Cells["开机状态"].Value = "关机";
            // With the check on, any change made to the row from a non-UI thread would throw, so
            // the refresh must reach the grid through the UI thread. The finally block turns the
            // check off again for later tests.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                Send(Report);
                WaitFor(() => "开机".Equals(row.Cells["开机状态"].Value));
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void TransferSendsThePackageAndMarksTheRow()
        {
            Send(Report);
            WaitFor(() => Row("127.0.0.2") != null);
            DataGridViewRow row = Row("127.0.0.2");

            // The file request answers with length, packet count and MD5 of the registered
            // package.
            Declare.ACCEPT accept = Convertion.Bytes2Struct<Declare.ACCEPT>(Send("cmd=3&sProductName=Clisvc&sVersion=1.1.0.0&sFilename=Clisvc.pkg"));
            Assert.Equal(4, accept.cmd);
            Assert.Equal(package.Length, accept.nFileLength);
            Assert.Equal(2, accept.nPacketCount);
            // The MD5 is compared as uppercase hex with no dashes.
            Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(package)).Replace("-", ""), new string(accept.sMD5));
            WaitFor(() => "准备升级".Equals(row.Cells["Clisvc升级状态"].Value));

            MemoryStream received = new MemoryStream();
            for (int id = 0; id < accept.nPacketCount; id++)
            {
                // Each packet carries nPacketSize valid bytes, and only those are appended.
                Declare.DATA data = Convertion.Bytes2Struct<Declare.DATA>(Send("cmd=7&nID=" + id));
                Assert.Equal(8, data.cmd);
                received.Write(data.data, 0, data.nPacketSize);
                WaitFor(() => "正在升级".Equals(row.Cells["Clisvc升级状态"].Value));
            }
            Assert.Equal(package, received.ToArray());

            // Asking for an id one past the last packet ends the transfer with Ack(9), marks the
            // row done and sets 升级标志 to 不允许.
            Assert.Equal(Ack(9), Send("cmd=7&nID=" + accept.nPacketCount));
            WaitFor(() => "升级完成|不允许".Equals(row.Cells["Clisvc升级状态"].Value + "|" + row.Cells["升级标志"].Value));

            // 启动后扫描才记录的产品在表格中没有列，传输完成后仍收回升级许可
            Common.XmlStringToEncXmlFile(Common.POLICY_FILE, File.ReadAllText(Path.Combine(Application.StartupPath, "Policy.xml")).Replace("Clisvc", "Newsvc"));
            string newPackage = Path.Combine(Common.DOWNLOAD_TERM_ROOT, "Newsvc", "1.1.0.0", "Newsvc.pkg");
            Directory.CreateDirectory(Path.GetDirectoryName(newPackage));
            File.Copy(TermPackage, newPackage);
            // Both the DataTable and the grid cell are set to 允许, so the later revoke can be seen
            // in each.
            Common.dsTerminals.Tables[0].Rows[row.Index]["升级标志"] = row.Cells["升级标志"].Value = "允许";
            Send(Report.Replace("Clisvc", "Newsvc"));
            Send("cmd=3&sProductName=Newsvc&sVersion=1.1.0.0&sFilename=Newsvc.pkg");
            Assert.Equal(Ack(9), Send("cmd=7&nID=" + accept.nPacketCount));
            // Newsvc has no status column, yet finishing its transfer still resets 升级标志 in both
            // places.
            WaitFor(() => "不允许".Equals(row.Cells["升级标志"].Value) && "不允许".Equals(Common.dsTerminals.Tables[0].Rows[row.Index]["升级标志"]));
        }

        [Fact]
        public void TerminalListIsSavedAndLoadedBack()
        {
            Send(Report);
            WaitFor(() => Row("127.0.0.2") != null);

            // Calls the save handler directly instead of waiting for the timer.
            Invoke("saveTerminalListTimer_Tick");
            Stop(form);
            // Cleared so the new form can only get the row from the saved file.
            Common.dsTerminals = new DataSet();
            using (frmManager next = Start())
            {
                DataGridViewRow row = Grid(next, "dgvTermialList").Rows.Cast<DataGridViewRow>().Single();
                // A terminal loaded back from the file shows as 关机 until it reports again.
                Assert.Equal("PC01|127.0.0.2|关机", row.Cells["终端名称"].Value + "|" + row.Cells["IP"].Value + "|" + row.Cells["开机状态"].Value);
                Stop(next);
            }
        }

        [Fact]
        public void OwnAddressAndFilesOutsideTheTermFolderGetNoAnswer()
        {
            Assert.Empty(Send(Report, "127.0.0.1"));

            Send(Report);
            // A file name that leads out of the download folder also gets an empty reply, and
            // GetTerm has no entry for the terminal afterwards.
            Assert.Empty(Send("cmd=3&sProductName=Clisvc&sVersion=..&sFilename=../../net48/SiteUpdater.cfg"));
            Assert.Null(Common.GetTerm("127.0.0.2"));
        }

        [Fact]
        public void TerminalNotAllowedIsOfferedHidePackagesOnly()
        {
            Common.XmlStringToEncXmlFile(Common.POLICY_FILE, "<Policy>"
                + "<Product><ProductName>Clisvc</ProductName><ProductType>Term</ProductType><LowVersion>1.0.0.0</LowVersion><HighVersion>1.1.0.0</HighVersion><FileUrl>http://server/Clisvc.pkg</FileUrl><ExecuteFileName>Clisvc.pkg</ExecuteFileName><Parameter></Parameter><InstallType>Hide</InstallType></Product>"
                + "<Product><ProductName>UpgCli</ProductName><ProductType>Term</ProductType><LowVersion>1.0.0.0</LowVersion><HighVersion>2.0.0.0</HighVersion><FileUrl>http://server/UpgCli.exe</FileUrl><ExecuteFileName>UpgCli.exe</ExecuteFileName><Parameter>/S</Parameter><InstallType>Display</InstallType></Product>"
                + "</Policy>");
            string report = "cmd=1&sVersion=Clisvc;1.0.0.0|UpgCli;1.0.0.0&sComputername=PC01&sMac=00-11-22-33-44-55";
            byte[] all = FileList("Clisvc;1.1.0.0;Hide;Clisvc.pkg;;1;Clisvc.pkg|UpgCli;2.0.0.0;Display;UpgCli.exe;/S;1;UpgCli.exe");

            // Before the terminal has a row it is offered every product.
            Assert.Equal(all, Send(report));
            WaitFor(() => Row("127.0.0.2") != null && Common.dsTerminals.Tables[0].Rows.Count == 1);
            // Once listed and not allowed, it is offered only the Hide product.
            Assert.Equal(FileList("Clisvc;1.1.0.0;Hide;Clisvc.pkg;;1;Clisvc.pkg"), Send(report));

            Row("127.0.0.2").Selected = true;
            // Started before the handler, because the handler blocks in its prompt and the timer
            // only ticks once that prompt's loop pumps messages.
            CloseMessageBoxes();
            Invoke("tsmiAllow_Click");
            Assert.Equal("允许", Row("127.0.0.2").Cells["升级标志"].Value);
            // After 允许 the Display product is offered again.
            Assert.Equal(all, Send(report));

            CloseMessageBoxes();
            Invoke("tsmiDontAllow_Click");
            Assert.Equal(FileList("Clisvc;1.1.0.0;Hide;Clisvc.pkg;;1;Clisvc.pkg"), Send(report));
        }

        [Fact]
        public void SilentTerminalsTurnOffAndOldOnesAreRemoved()
        {
            Send(Report);
            Send(Report.Replace("PC01", "PC02"), "127.0.0.3");
            WaitFor(() => Row("127.0.0.2") != null && Row("127.0.0.3") != null);
            // Six minutes without a report should turn the row 关机.
            Row("127.0.0.2").Cells["在线时间"].Value = DateTime.Now.AddMinutes(-6).ToString("yyyy-MM-dd HH:mm:ss");
            // Eight days without a report should remove the row from the grid and from the saved
            // file.
            Row("127.0.0.3").Cells["在线时间"].Value = DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd HH:mm:ss");

            Invoke("saveTerminalListTimer_Tick");

            Assert.Equal("关机", Row("127.0.0.2").Cells["开机状态"].Value);
            Assert.Null(Row("127.0.0.3"));
            Assert.DoesNotContain("PC02", File.ReadAllText(Common.TERM_CONFIG));
        }

        [Fact]
        public void DeletedTerminalLeavesTheSavedList()
        {
            Send(Report);
            Send(Report.Replace("PC01", "PC02"), "127.0.0.3");
            WaitFor(() => Row("127.0.0.2") != null && Row("127.0.0.3") != null);
            Grid(form, "dgvTermialList").ClearSelection();
            Row("127.0.0.2").Selected = true;

            CloseMessageBoxes();
            Invoke("timiDEL_Click");
            Invoke("saveTerminalListTimer_Tick");

            Assert.Null(Row("127.0.0.2"));
            // Only PC02 is left in Common.dsTerminals.
            Assert.Equal("PC02", Common.dsTerminals.Tables[0].Rows.Cast<DataRow>().Single()["终端名称"]);
            Assert.DoesNotContain("PC01", File.ReadAllText(Common.TERM_CONFIG));
        }

        [Fact]
        public void ServerThatCannotListenShowsWhyInTheTray()
        {
            Stop(form);
            HttpListener taken = new HttpListener();
            taken.Prefixes.Add(Common.LocalServerURL);
            // Holding the form's prefix with another listener makes the form's own start fail.
            taken.Start();
            Common.dsTerminals = new DataSet();
            try
            {
                using (frmManager next = new frmManager())
                {
                    next.Show();
                    NotifyIcon icon = (NotifyIcon)Field(next, "notifyIcon1");
                    WaitFor(() => icon.Text.StartsWith("终端组件升级模块启动失败，"));
                    Stop(next);
                }
            }
            finally
            {
                // Released in finally so later tests can listen on the prefix again.
                taken.Close();
            }
        }

        [Fact]
        public void ExitFromTheTrayMenuSavesEveryTerminalAsNotAllowed()
        {
            Send(Report);
            WaitFor(() => Row("127.0.0.2") != null && Common.dsTerminals.Tables[0].Rows.Count == 1);
            Row("127.0.0.2").Selected = true;
            CloseMessageBoxes();
            Invoke("tsmiAllow_Click");

            // An allowed terminal is saved as 不允许 on exit, and the tray icon is hidden.
            Invoke("tsmiExit_Click");

            Assert.False(((NotifyIcon)Field(form, "notifyIcon1")).Visible);

            DataSet saved = new DataSet();
            // The saved file is read back as a DataSet to check what was written.
            saved.ReadXml(new StringReader(File.ReadAllText(Common.TERM_CONFIG)));
            Assert.Equal("PC01|不允许", string.Join(";", saved.Tables[0].Rows.Cast<DataRow>().Select(r => r["终端名称"] + "|" + r["升级标志"])));
        }

        void Invoke(string handler)
        {
            // Handlers are found by name among private instance methods and called with a null
            // sender. A wrong name makes GetMethod return null, and the call then throws.
            typeof(frmManager).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// 菜单处理函数弹出的提示框在其模态循环中以“是”关闭，直到没有打开的提示框
        /// </summary>
        static void CloseMessageBoxes()
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // Each tick answers Yes to every open modal form. The timer disposes itself on the
                // first tick that finds none.
                List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList();
                foreach (Form box in open)
                    box.DialogResult = DialogResult.Yes;
                if (open.Count == 0)
                    timer.Dispose();
            };
            timer.Start();
        }

        static void Stop(frmManager manager)
        {
            ((HttpClient)Field(manager, "hc")).Stop();
            ((HttpServer)Field(manager, "hs")).Stop();
        }

        public override void Dispose()
        {
            // Stops the form's hc and hs fields before disposing it, so the next test can start
            // its own form.
            Stop(form);
            form.Dispose();
            base.Dispose();
        }
    }
}
