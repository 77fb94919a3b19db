/*
 * Runs a whole scan inside the test process and checks what it did. Tests that need the server
 * start UpdateServer on the configured address. Each scan is triggered by invoking HttpClient's
 * private timer handler through reflection, and the result is read from the status bar. Progress
 * events are collected in seen as "Status Product ErrorMsg" strings, so assertions can check which
 * steps ran and in what order. Site resets config, Security.ini and download folders before each
 * test, and Dispose closes the listener before the form.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using JallaVio;
using Xunit;

namespace SiteUpdater.Tests
{
    public class ScanTests : Site
    {
        readonly frmManager form;
        readonly List<string> seen = new List<string>();
        HttpListener server;

        public ScanTests()
        {
            // The handler is added once in the constructor, so events from every scan in a test
            // accumulate in seen.
            form = new frmManager();
            ((HttpClient)Field(form, "hc")).OnFoundHighVersion += (sender, e) => seen.Add(e.Status + " " + e.ProductName + " " + e.ErrorMsg);
        }

        static byte[] Served
        {
            get { return File.ReadAllBytes(Path.Combine(Application.StartupPath, "Clisvc.pkg")); }
        }

        /// <summary>
        /// 直接调用定时器处理函数执行一次扫描，然后处理界面消息
        /// </summary>
        string Scan()
        {
            StatusStrip statusStrip = (StatusStrip)Field(form, "statusStrip1");
            // Reading Handle forces the status strip's window to be created before the scan writes
            // to it.
            statusStrip.Handle.ToString();
            HttpClient hc = (HttpClient)Field(form, "hc");
            // The two nulls stand for sender and event args; Invoke runs the handler on the test
            // thread and returns when it finishes.
            typeof(HttpClient).GetMethod("ScanUpdateTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hc, new object[] { null, null });
            hc.Stop();
            // Processes pending window messages before the status text is read.
            Application.DoEvents();
            return statusStrip.Items[0].Text;
        }

        void StartServer()
        {
            server = UpdateServer.Start();
        }

        [Fact]
        public void ScanDownloadsInstallsAndRecords()
        {
            StartServer();

            Assert.Equal("", Scan());

            Assert.Equal("2.0.0.0", Common.GetSiteProduct("Security").Version);
            Assert.False(Directory.Exists(Path.Combine(Common.DOWNLOAD_SITE_ROOT, "Security", "2.0.0.0")));
            Assert.Equal(Served, File.ReadAllBytes(TermPackage));
            TermInfo recorded = Common.GetTermProducts().Single();
            Assert.Equal("Clisvc 1.1.0.0", recorded.ProductName + " " + recorded.HighVersion);
            Assert.True(File.Exists(Common.POLICY_FILE));
            // Trim drops the trailing space an empty ErrorMsg leaves ("Scanning " becomes
            // "Scanning"), and Distinct collapses repeats while keeping first-seen order.
            Assert.Equal(new[] { "Scanning", "Comaparing Security", "DownLoading Security", "DownLoaded Security",
                "Comaparing Clisvc", "DownLoading Clisvc", "DownLoaded Clisvc", "None" }, seen.Select(s => s.Trim()).Distinct());
        }

        [Fact]
        public void KeptPackageIsDownloadedOnlyWhenItsChecksumDiffers()
        {
            StartServer();
            Directory.CreateDirectory(Path.GetDirectoryName(TermPackage));
            // The package is seeded with exactly the served bytes, so the checksums match and no
            // download should start.
            File.WriteAllBytes(TermPackage, Served);

            Scan();
            Assert.DoesNotContain(seen, s => s.StartsWith("DownLoading Clisvc"));

            // Changing the content changes the checksum, so the next scan downloads again and
            // restores the served bytes.
            File.WriteAllText(TermPackage, "broken");
            Scan();
            Assert.Contains(seen, s => s.StartsWith("DownLoading Clisvc"));
            Assert.Equal(Served, File.ReadAllBytes(TermPackage));
        }

        [Fact]
        public void SiteProductOutsideLowVersionIsLeftAlone()
        {
            StartServer();

            // 1.0.0 只是 LowVersion 1.0.0.0 的一部分
            foreach (string version in new[] { "1.5.0.0", "1.0.0" })
            {
                WriteSecurity(version, "SITE0001");
                Scan();
            }

            Assert.Contains(seen, s => s.StartsWith("Comaparing Security"));
            Assert.DoesNotContain(seen, s => s.StartsWith("DownLoading Security"));
            // No Security folder at all under the site download root shows nothing was staged for
            // either version.
            Assert.False(Directory.Exists(Path.Combine(Common.DOWNLOAD_SITE_ROOT, "Security")));
        }

        [Fact]
        public void TermProductIsRecordedWhateverTheSiteConfig()
        {
            // A corrupt site config must not stop terminal versions from being recorded; the
            // second entry replaces the first, so Single finds 1.2.0.0.
            File.WriteAllText(Common.SITE_CONFIG, "broken");
            foreach (string version in new[] { "1.1.0.0", "1.2.0.0" })
                Common.UpdateTermVerInfo(new List<TermInfo> { new TermInfo { ProductName = "Clisvc", HighVersion = version, FileName = "Clisvc.pkg", FullFileName = TermPackage } });

            Assert.Equal("1.2.0.0", Common.GetTermProducts().Single().HighVersion);
        }

        [Fact]
        public void ChecksumOfBytesSummingToZeroIsTwoDigits()
        {
            // 0x80 + 0x80 = 0x100, whose low byte is 0, and the result must still be two digits.
            Assert.Equal("00", Common.GetVerifySum(new byte[] { 0x80, 0x80 }));
        }

        [Fact]
        public void UnreachableServerShowsTheError()
        {
            // No server is started here, so the scan's request fails.
            string status = Scan();

            Assert.StartsWith("Error ", seen.Last());
            // "Error  " is the status, a space, an empty product and a space; anything longer
            // means the error message is not empty.
            Assert.True(seen.Last().Length > "Error  ".Length);
            Assert.StartsWith("出错：", status);
            Assert.True(status.Length > "出错：".Length);
        }

        public override void Dispose()
        {
            // Stays null in tests that never start the server.
            if (server != null)
                server.Close();
            form.Dispose();
            base.Dispose();
        }
    }
}
