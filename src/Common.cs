/*
 * Shared static helpers for an updater: fixed file paths built from the startup folder, local IPv4
 * discovery, two in-memory lists of terminal records keyed by IP, and reading and writing
 * encrypted XML config files. Every config read goes through EncXmlFileToXmlString, which decrypts
 * the whole file with Crypto. Nothing is cached, so each property or lookup rereads and reparses
 * the file. The two writers follow one order: back up the file, rewrite it encrypted through
 * XmlStringToEncXmlFile, check it with VerifyConfig, then either restore the backup or refresh it.
 * GetLocalIP must run before LocalServerURL or IsLocalRequest, because both read the array it
 * fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Data;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;

namespace JallaVio
{
    /// <summary>
    /// 共用类
    /// </summary>
    static class Common
    {
        #region 全局变量定义
        /// <summary>
        /// These static paths are computed once, at type initialization, from
        /// Application.StartupPath, so the download tree is Download, Download\Temp and
        /// Download\Site under the program folder.
        /// </summary>
        public static string DOWNLOAD_ROOT = Path.Combine(Application.StartupPath, "Download");
        public static string DOWNLOAD_TEMP = Path.Combine(DOWNLOAD_ROOT, "Temp");
        public static string DOWNLOAD_SITE_ROOT = Path.Combine(DOWNLOAD_ROOT, "Site");
        /// <summary>
        /// The term file root sits beside the startup folder, under its parent: everything before
        /// the last directory separator of the startup path, plus UpgSvr\TermFile.
        /// </summary>
        public static string DOWNLOAD_TERM_ROOT = Path.Combine(Application.StartupPath.Substring(0, Application.StartupPath.LastIndexOf(Path.DirectorySeparatorChar)), @"UpgSvr\TermFile");
        public static string POLICY_FILE = Path.Combine(Application.StartupPath, "Policy.cfg");
        public static string LOG_ROOT = Path.Combine(Application.StartupPath, "log");
        public static string TERM_CONFIG = Path.Combine(Application.StartupPath, "Term.ini");
        /// <summary>
        /// Config files sit directly in the startup folder. The .bak files are the copies that
        /// UpdateSiteVerInfo and UpdateTermVerInfo restore when a rewritten file fails
        /// VerifyConfig.
        /// </summary>
        public static string SITE_CONFIG = Path.Combine(Application.StartupPath, "SiteUpdater.cfg");
        public static string SITE_CONFIG_BACKUP = Path.Combine(Application.StartupPath, "SiteUpdater.cfg.bak");
        public static string TERM_UPDATER_CONFIG = Path.Combine(Application.StartupPath, "TermUpdater.cfg");
        public static string TERM_UPDATER_CONFIG_BACKUP = Path.Combine(Application.StartupPath, "TermUpdater.cfg.bak");
        public static string SelfVersion = null;
        public static DataSet dsTerminals = new DataSet();
        /// <summary>
        /// Transfer records created by Add2Terms and found or removed by IP. Nothing prevents two
        /// records with the same IP, and lookups take the first one.
        /// </summary>
        private static ArrayList Terms = new ArrayList();
        /// <summary>
        /// Current-version records, matched on the pair of IP and product name by GetTermLowVersion
        /// and RemoveTermLowVersion.
        /// </summary>
        private static ArrayList TermLowVersions = new ArrayList();
        /// <summary>
        /// Filled by GetLocalIP and null until it runs. It is sized to every address the host
        /// reports, with the accepted IPv4 ones packed at the front and any later slots left null.
        /// </summary>
        private static string[] localIp;
        #endregion

        #region 获取服务端URL
        /// <summary>
        /// Rereads and decrypts SiteUpdater.cfg on each get. Returns null when the file is missing,
        /// decrypts to nothing, or has no SiteServerURL element.
        /// </summary>
        public static string SiteServerURL
        {
            get
            {
                return GetConfigItem("SiteServerURL");
            }
        }
        #endregion

        #region 获取本机URL
        public static string LocalServerURL
        {
            get
            {
                return string.Format("http://{0}:{1}/JallaVio/", localIp[0], GetConfigItem("LocalPort"));
            }
        }
        #endregion

        #region 获取本机IP地址
        /// <summary>
        /// Resolves this host's name and keeps only the addresses that pass VerifyIP, which means
        /// the dotted IPv4 ones. Returns true when at least one passed and false when the host
        /// reports no addresses.
        /// </summary>
        public static bool GetLocalIP()
        {
            IPHostEntry IpEntry = Dns.GetHostEntry(Dns.GetHostName());
            //ipv4                           
            int i = IpEntry.AddressList.Length;

            if (i > 0)
            {
                bool success = false;
                // t counts accepted addresses, so they land in consecutive slots from 0 even when
                // rejected IPv6 entries sit between them.
                int t = 0;

                localIp = new string[i];

                for (int j = 0; j < i; j++)
                {
                    string address = IpEntry.AddressList[j].ToString();

                    if (VerifyIP(address))
                    {
                        localIp[t] = address;
                        success = true;
                        t++;
                    }
                }

                return success;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region 是否是本机访问
        /// <summary>
        /// Compares exact strings against the cached addresses, so ip must be in the text form
        /// IPAddress.ToString produces, with no leading zeros. Null slots never match. Throws if
        /// GetLocalIP has not run or if ip is null.
        /// </summary>
        public static bool IsLocalRequest(string ip)
        {
            for (int i = 0; i < localIp.Length; i++)
            {
                if (ip.Equals(localIp[i]))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region 验证IP
        /// <summary>
        /// Accepts a string only if, after ClearZeroInIpString, IPAddress.Parse succeeds and the
        /// IPv4-only Address property can be read. An IPv6 text such as fe80::1 has no dots, so
        /// int.Parse fails and the cleaner returns an empty string. Parse then throws and the
        /// result is false.
        /// </summary>
        private static bool VerifyIP(string ip)
        {
            try
            {
                System.Net.IPAddress ipToSet = IPAddress.Parse(ClearZeroInIpString(ip));
                long ipAddress = ipToSet.Address;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 去掉IP字符串前面的0
        private static string ClearZeroInIpString(string ip)
        {
            try
            {
                string ipadd = null;
                string[] adds = ip.Split('.');
                for (int i = 0; i < adds.Length; i++)
                {
                    int add;
                    add = int.Parse(adds[i]);
                    adds[i] = add.ToString();
                    ipadd = ipadd + adds[i] + ".";
                }
                // Removes the dot appended after the last part.
                if (ipadd.Length > 0)
                {
                    ipadd = ipadd.Substring(0, ipadd.Length - 1);
                }
                return ipadd;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region 新建升级终端对象
        /// <summary>
        /// Copies the fixed-size file name out of the ACCEPT reply with its NUL padding removed,
        /// and takes the product name and target version from the REQUEST. The record is appended
        /// to Terms without checking for an existing entry with the same IP.
        /// </summary>
        public static TermInfo Add2Terms(string ip, string fullFileName, Declare.ACCEPT accept, Declare.REQUEST request)
        {
            TermInfo termInfo = new TermInfo();

            termInfo.FileName = CharToString(accept.sFilename);
            termInfo.FileLength = accept.nFileLength;
            termInfo.FullFileName = fullFileName;
            termInfo.IP = ip;
            termInfo.PacketCount = accept.nPacketCount;
            termInfo.ProductName = request.sProductName;
            termInfo.HighVersion = request.sVersion;
            Terms.Add(termInfo);
            return termInfo;
        }
        #endregion

        #region 根据IP获取升级终端对象
        public static TermInfo GetTerm(string ip)
        {
            foreach (TermInfo termInfo in Terms)
            {
                if (termInfo.IP.Equals(ip))
                {
                    return termInfo;
                }
            }
            return null;
        }
        #endregion

        #region 移除升级对象
        /// <summary>
        /// Removes only the first record with this IP. The break is required: after an ArrayList is
        /// changed, the next MoveNext of its running foreach enumerator throws
        /// InvalidOperationException.
        /// </summary>
        public static void RemoveTerm(string ip)
        {
            foreach (TermInfo termInfo in Terms)
            {
                if (termInfo.IP.Equals(ip))
                {
                    Terms.Remove(termInfo);
                    break;
                }
            }
        }
        #endregion

        #region 新建当前版本终端对象
        /// <summary>
        /// Appends unconditionally, so a second call for the same IP and product leaves two
        /// records, and GetTermLowVersion returns the older one.
        /// </summary>
        public static TermLowVersion Add2TermLowVersions(string ip, string computerName, string productName, string lowVersion)
        {
            TermLowVersion termLowVersion = new TermLowVersion();

            termLowVersion.IP = ip;
            termLowVersion.ComputerName = computerName;
            termLowVersion.ProductName = productName;
            termLowVersion.LowVersion = lowVersion;

            TermLowVersions.Add(termLowVersion);
            return termLowVersion;
        }
        #endregion

        #region 根据IP获取当前版本终端对象
        public static TermLowVersion GetTermLowVersion(string ip, string productName)
        {
            foreach (TermLowVersion termLowVersion in TermLowVersions)
            {
                if (termLowVersion.IP.Equals(ip) && termLowVersion.ProductName.Equals(productName))
                {
                    return termLowVersion;
                }
            }
            return null;
        }
        #endregion

        #region 移除当前版本终端
        /// <summary>
        /// Follows the same rule as RemoveTerm: remove one match, then break before the enumerator
        /// is used again.
        /// </summary>
        public static void RemoveTermLowVersion(string ip, string productName)
        {
            foreach (TermLowVersion termLowVersion in TermLowVersions)
            {
                if (termLowVersion.IP.Equals(ip) && termLowVersion.ProductName.Equals(productName))
                {
                    TermLowVersions.Remove(termLowVersion);
                    break;
                }
            }
        }
        #endregion

        #region 读取配置项
        /// <summary>
        /// Scans the children of every Config element in the decrypted SiteUpdater.cfg for an
        /// element named exactly key (case-sensitive) and returns its InnerText. The break leaves
        /// only the inner loop, so when several Config elements hold the key, the last one wins.
        /// Returns null for a missing file, empty decryption or an absent key. Malformed XML throws
        /// to the caller, because this method has no catch.
        /// </summary>
        public static string GetConfigItem(string key)
        {
            string ItemValue = null;

            XmlDocument doc;

            string xml = EncXmlFileToXmlString(SITE_CONFIG);

            if (string.IsNullOrEmpty(xml)) return null;

            doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlNodeList xnl = doc.GetElementsByTagName("Config");
            foreach (XmlNode configNode in xnl)
            {
                foreach (XmlNode keyNode in configNode.ChildNodes)
                {
                    if (keyNode.Name.Equals(key))
                    {
                        //读取Key的值 
                        ItemValue = keyNode.InnerText;
                        break;
                    }
                }
            }

            return ItemValue;
        }
        #endregion

        #region 读取终端产品列表
        /// <summary>
        /// Each child of TermProducts must carry Name, Version, UpdateDate, Path and FileName attributes. A missing
        /// attribute throws a NullReferenceException, which is logged and turns the whole result
        /// into null.
        /// </summary>
        public static List<TermInfo> GetTermProducts()
        {
            try
            {
                string xml = EncXmlFileToXmlString(TERM_UPDATER_CONFIG);

                if (string.IsNullOrEmpty(xml)) return null;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                List<TermInfo> termProducts = new List<TermInfo>();
                XmlNodeList xnl = doc.GetElementsByTagName("TermProducts");
                foreach (XmlNode configNode in xnl)
                {
                    foreach (XmlNode termProductNode in configNode.ChildNodes)
                    {
                        TermInfo termProduct = new TermInfo();
                        // A comment or text child of TermProducts has null Attributes, so it ends
                        // the whole read in the same way as a missing attribute.
                        termProduct.ProductName = termProductNode.Attributes["Name"].Value;
                        termProduct.HighVersion = termProductNode.Attributes["Version"].Value;
                        termProduct.UpdateDate = termProductNode.Attributes["UpdateDate"].Value;
                        // Rebuilds FullFileName from the Path and FileName attributes that
                        // UpdateTermVerInfo and CreateTermConfig store. It gives back the original
                        // full path when FileName is that path's file part.
                        termProduct.FullFileName = Path.Combine(termProductNode.Attributes["Path"].Value, termProductNode.Attributes["FileName"].Value);
                        termProducts.Add(termProduct);
                    }
                }

                return termProducts;
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "GetTermProducts() 异常： " + e.Message);
                return null;
            }
        }
        #endregion

        #region 读取老的终端产品列表
        /// <summary>
        /// Joins the Name attribute of each TermProducts child in SiteUpdater.cfg with semicolons,
        /// so products A and B give A;B. Returns null when the file is missing, there are no
        /// products, or any read fails.
        /// </summary>
        public static string GetOldTermProducts()
        {
            try
            {
                string TermProducts = null;

                string xml = EncXmlFileToXmlString(SITE_CONFIG);

                if (string.IsNullOrEmpty(xml)) return null;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                XmlNodeList xnl = doc.GetElementsByTagName("TermProducts");
                foreach (XmlNode configNode in xnl)
                {
                    foreach (XmlNode termProductNode in configNode.ChildNodes)
                    {

                        TermProducts = TermProducts + termProductNode.Attributes["Name"].Value + ";";
                    }
                }

                if (!string.IsNullOrEmpty(TermProducts))
                {
                    // Drops the semicolon added after the last name.
                    TermProducts = TermProducts.Substring(0, TermProducts.Length - 1);
                }
                return TermProducts;
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "GetTermProducts() 异常： " + e.Message);
                return null;
            }
        }
        #endregion

        #region 读取服务端产品列表
        /// <summary>
        /// Builds one SiteProduct per child of a SiteProducts element, and each child needs Name,
        /// Dll, Version and UpdateDate attributes. The array is reallocated for every SiteProducts
        /// element, so with more than one element only the last one's products are returned. With
        /// no such element the result is null, and any failure is logged and also gives null.
        /// </summary>
        public static SiteProduct[] GetSiteProducts()
        {
            try
            {
                string xml = EncXmlFileToXmlString(SITE_CONFIG);

                if (string.IsNullOrEmpty(xml)) return null;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                SiteProduct[] SiteProducts = null;
                XmlNodeList xnl = doc.GetElementsByTagName("SiteProducts");
                foreach (XmlNode configNode in xnl)
                {
                    SiteProducts = new SiteProduct[configNode.ChildNodes.Count];
                    int i = 0;
                    foreach (XmlNode siteProductNode in configNode.ChildNodes)
                    {
                        SiteProduct SiteProduct = new SiteProduct();
                        SiteProduct.Name = siteProductNode.Attributes["Name"].Value;
                        SiteProduct.Dll = siteProductNode.Attributes["Dll"].Value;
                        SiteProduct.Version = siteProductNode.Attributes["Version"].Value;
                        SiteProduct.UpdateDate = siteProductNode.Attributes["UpdateDate"].Value;
                        SiteProducts.SetValue(SiteProduct, i);
                        i++;
                    }
                }

                return SiteProducts;
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "GetSiteProducts() 异常： " + e.Message);
                return null;
            }
        }
        #endregion

        #region 根据产品名称读取服务端产品
        /// <summary>
        /// Takes the first child whose Name equals ProductName, compared case-sensitively. Every
        /// child before the match must have a Name attribute. The break ends only the inner loop,
        /// so a match under a later SiteProducts element replaces an earlier one. Returns null when
        /// nothing matches or on any failure.
        /// </summary>
        public static SiteProduct GetSiteProduct(string ProductName)
        {
            try
            {
                string xml = EncXmlFileToXmlString(SITE_CONFIG);

                if (string.IsNullOrEmpty(xml)) return null;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                SiteProduct SiteProduct = null;

                XmlNodeList xnl = doc.GetElementsByTagName("SiteProducts");
                foreach (XmlNode configNode in xnl)
                {
                    foreach (XmlNode siteProductNode in configNode.ChildNodes)
                    {
                        if (siteProductNode.Attributes["Name"].Value.Equals(ProductName))
                        {
                            SiteProduct = new SiteProduct();
                            SiteProduct.Name = siteProductNode.Attributes["Name"].Value;
                            SiteProduct.Dll = siteProductNode.Attributes["Dll"].Value;
                            SiteProduct.Version = siteProductNode.Attributes["Version"].Value;
                            SiteProduct.UpdateDate = siteProductNode.Attributes["UpdateDate"].Value;
                            break;
                        }
                    }
                }

                return SiteProduct;
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "GetSiteProduct() 异常： " + e.Message);
                return null;
            }
        }
        #endregion

        #region 修改服务端的2.0产品配置版本
        /// <summary>
        /// Refreshes the Version of each site product in SiteUpdater.cfg from the version
        /// ProductInfo reports for the installed product, and stamps UpdateDate only when that
        /// value changed. Products that fail to load or report no version keep their entries
        /// unchanged.
        /// </summary>
        public static void UpdateSiteVerInfo(string productName, string highVersion)
        {
            try
            {
                // The backup is taken before anything is written, so the restore below has the
                // last good copy. If SiteUpdater.cfg does not exist, this copy throws and the
                // method only logs.
                File.Copy(SITE_CONFIG, SITE_CONFIG_BACKUP, true);
                string encXmlData = EncXmlFileToXmlString(SITE_CONFIG);
                if (string.IsNullOrEmpty(encXmlData)) return;
                XmlDocument xmlSiteConfig = new XmlDocument();
                xmlSiteConfig.LoadXml(encXmlData);
                XmlNodeList xnl = xmlSiteConfig.GetElementsByTagName("SiteProducts");
                foreach (XmlNode configNode in xnl)
                {
                    foreach (XmlNode siteProductNode in configNode.ChildNodes)
                    {
                        string oldVersion = siteProductNode.Attributes["Version"].Value;
                        ProductInfo productInfo = new ProductInfo();
                        if (productInfo.LoadProduct(siteProductNode.Attributes["Name"].Value))
                        {
                            StringBuilder szVer = new StringBuilder();
                            if (productInfo.SoftGetVersion(out szVer, 255, false))
                            {
                                string appVer = szVer.ToString();
                                if (!oldVersion.Equals(appVer))
                                {
                                    siteProductNode.Attributes["Version"].Value = appVer;
                                    // UpdateDate is local time written as year-month-day and
                                    // hours:minutes:seconds on a 24-hour clock.
                                    siteProductNode.Attributes["UpdateDate"].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                            }
                        }
                    }
                }
                // The whole document is rewritten even when no version changed. If encryption or
                // writing throws, the catch skips the verify step and the backup stays as it was.
                XmlStringToEncXmlFile(SITE_CONFIG, xmlSiteConfig.OuterXml);
                // Verification decrypts and parses the file just written. On failure the backup
                // replaces it; on success the backup is refreshed so both copies match.
                if (!VerifyConfig(SITE_CONFIG))
                {
                    File.Copy(SITE_CONFIG_BACKUP, SITE_CONFIG, true);
                }
                else
                {
                    File.Copy(SITE_CONFIG, SITE_CONFIG_BACKUP, true);
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "UpdateSiteVerInfo() 异常： " + e.Message);
            }
        }
        #endregion

        #region 修改服务端的3.0产品配置版本
        /// <summary>
        /// 修改服务端的3.0产品配置版本
        /// </summary>
        /// <param name="termlist">终端列表</param>
        public static void UpdateTermVerInfo(List<TermInfo> termlist)
        {
            try
            {
                // Backs up only a file that exists, so on a first run there is no backup to
                // restore from.
                if (File.Exists(TERM_UPDATER_CONFIG))
                {
                    File.Copy(TERM_UPDATER_CONFIG, TERM_UPDATER_CONFIG_BACKUP, true);
                }

                string encXmlData = EncXmlFileToXmlString(TERM_UPDATER_CONFIG);
                XmlDocument xmlTermConfig = new XmlDocument();
                // A missing file, or one that decrypts to nothing, is replaced by a new document
                // built from termlist alone.
                if (string.IsNullOrEmpty(encXmlData))
                {
                    CreateTermConfig(termlist, xmlTermConfig);
                }
                else
                {
                    xmlTermConfig.LoadXml(encXmlData);
                    // Each term is matched to Product nodes by Name. On a version change, the
                    // node's FileName, Path and UpdateDate are updated too; a match with the same
                    // version is left alone. Every matching node under every TermProducts element
                    // is updated, not only the first.
                    foreach (TermInfo term in termlist)
                    {
                        bool ProductVerExisted = false;
                        XmlNodeList xnl = xmlTermConfig.GetElementsByTagName("TermProducts");
                        foreach (XmlNode configNode in xnl)
                        {
                            foreach (XmlNode termProductNode in configNode.ChildNodes)
                            {
                                if (term.ProductName.Equals(termProductNode.Attributes["Name"].Value))
                                {
                                    ProductVerExisted = true;
                                    if (!termProductNode.Attributes["Version"].Value.Equals(term.HighVersion))
                                    {
                                        termProductNode.Attributes["Version"].Value = term.HighVersion;
                                        termProductNode.Attributes["FileName"].Value = term.FileName;
                                        termProductNode.Attributes["Path"].Value = Path.GetDirectoryName(term.FullFileName);
                                        termProductNode.Attributes["UpdateDate"].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                }
                            }
                        }

                        // A term with no match gets a new Product node appended under the first
                        // TermProducts element, carrying the same five attributes that
                        // CreateTermConfig writes.
                        if (!ProductVerExisted)
                        {
                            XmlNode termProductListNode = xmlTermConfig.GetElementsByTagName("TermProducts")[0];
                            XmlNode termProductNode = xmlTermConfig.CreateNode(System.Xml.XmlNodeType.Element, "Product", "");
                            XmlAttribute attr = null;
                            attr = xmlTermConfig.CreateAttribute("Version");
                            attr.Value = term.HighVersion;
                            termProductNode.Attributes.SetNamedItem(attr);
                            attr = null;
                            attr = xmlTermConfig.CreateAttribute("Name");
                            attr.Value = term.ProductName;
                            termProductNode.Attributes.SetNamedItem(attr);
                            attr = null;
                            attr = xmlTermConfig.CreateAttribute("FileName");
                            attr.Value = term.FileName;
                            termProductNode.Attributes.SetNamedItem(attr);
                            attr = null;
                            attr = xmlTermConfig.CreateAttribute("Path");
                            attr.Value = Path.GetDirectoryName(term.FullFileName);
                            termProductNode.Attributes.SetNamedItem(attr);
                            attr = null;
                            attr = xmlTermConfig.CreateAttribute("UpdateDate");
                            attr.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            termProductNode.Attributes.SetNamedItem(attr);
                            termProductListNode.AppendChild(termProductNode);
                        }
                    }
                }

                // Uses the same write, verify, then restore-or-refresh order as UpdateSiteVerInfo.
                XmlStringToEncXmlFile(TERM_UPDATER_CONFIG, xmlTermConfig.OuterXml);
                if (!VerifyConfig(TERM_UPDATER_CONFIG))
                {
                    File.Copy(TERM_UPDATER_CONFIG_BACKUP, TERM_UPDATER_CONFIG, true);
                }
                else
                {
                    File.Copy(TERM_UPDATER_CONFIG, TERM_UPDATER_CONFIG_BACKUP, true);
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.TERM_LOG, "UpdateTermVerInfo() 异常： " + e.Message);
            }
        }
        #endregion

        #region 验证修改后的文件是否合格
        /// <summary>
        /// Only checks that the given config file decrypts into XML that parses. LoadXml throws on
        /// null or an empty string, so a missing file makes this return false.
        /// </summary>
        public static bool VerifyConfig(string configFile)
        {
            try
            {
                string encXmlData = EncXmlFileToXmlString(configFile);
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.LoadXml(encXmlData);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 将加密的XML文件转换成XML字符串
        /// <summary>
        /// 将加密的XML文件转换成XML字符串
        /// </summary>
        /// <param name="encXmlFileSource">加密的XML文件路径</param>
        /// <returns>XML字符串</returns>
        public static string EncXmlFileToXmlString(string encXmlFileSource)
        {
            // Returns null when the file is absent. Otherwise the whole text goes through
            // Crypto.Decrypt and its result is returned as is, so callers test for null or empty
            // before parsing.
            if (!File.Exists(encXmlFileSource)) return null;
            return Crypto.Decrypt(File.ReadAllText(encXmlFileSource));
        }
        #endregion

        #region 将加密的XML字符串转换成DataTable
        /// <summary>
        /// 将加密的XML字符串转换成DataTable
        /// </summary>
        /// <param name="encXmlStringSource">加密的XML字符串</param>
        /// <returns>DataTable</returns>
        public static DataTable EncXmlStringToDataTable(string encXmlStringSource)
        {
            // The XML is first loaded into an XmlDocument, so malformed input throws inside the
            // try and is logged. It is then read from OuterXml by DataSet.ReadXml, which infers
            // tables from the elements. Returns the first inferred table, or null when decryption
            // gives nothing, no table is inferred, or anything throws.
            try
            {
                string xml = Crypto.Decrypt(encXmlStringSource);
                if (string.IsNullOrEmpty(xml)) return null;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlReader xmlReader = System.Xml.XmlReader.Create(new StringReader(doc.OuterXml));
                DataSet myDataSet = new DataSet();
                myDataSet.ReadXml(xmlReader);
                xmlReader.Close();
                if (myDataSet.Tables.Count > 0)
                {
                    return myDataSet.Tables[0];
                }
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "EncXmlStringToDataTable() 异常： " + e.Message);
                return null;
            }
            return null;
        }
        #endregion

        #region 将加密的XML文件转换成DataTable
        /// <summary>
        /// 将加密的XML文件转换成DataTable
        /// </summary>
        /// <param name="encXmlFileSource">加密的XML文件路径</param>
        /// <returns>DataTable</returns>
        public static DataTable EncXmlFileToDataTable(string encXmlFileSource)
        {
            // Unlike EncXmlStringToDataTable, this returns an empty new DataTable rather than null
            // when the XML yields no table. Null still means a missing file, empty decryption or a
            // logged exception.
            try
            {
                string xml = EncXmlFileToXmlString(encXmlFileSource);
                if (string.IsNullOrEmpty(xml)) return null;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlReader xmlReader = XmlReader.Create(new StringReader(doc.OuterXml));
                DataSet myDataSet = new DataSet();
                DataTable dt = new DataTable();
                myDataSet.ReadXml(xmlReader);
                if (myDataSet.Tables.Count > 0)
                {
                    dt = myDataSet.Tables[0];
                }
                xmlReader.Close();
                return dt;
            }
            catch (Exception e)
            {
                LogWriter.WriteLog(LogWriter.LogTypeEnum.SITE_LOG, "EncXmlFileToDataTable() 异常： " + e.Message);
                return null;
            }
        }
        #endregion

        #region 将XML字符串加密后转换成XML文件
        /// <summary>
        /// 将XML字符串加密后转换成XML文件
        /// </summary>
        /// <param name="encXmlFileDest">加密的XML文件路径</param>
        /// <param name="origXmlString">XML字符串</param>
        public static void XmlStringToEncXmlFile(string encXmlFileDest, string origXmlString)
        {
            // Encrypts the full XML text and overwrites the destination, creating the file if it
            // is absent. Exceptions go to the caller.
            string encXmlData = Crypto.Encrypt(origXmlString);
            File.WriteAllText(encXmlFileDest, encXmlData);
        }
        #endregion

        #region 从CHAR数组中返回字符串
        /// <summary>
        /// 从CHAR数组中返回字符串
        /// </summary>
        /// <param name="Char">CHAR数组</param>
        /// <returns>字符串</returns>
        public static string CharToString(Char[] Char)
        {
            // Removes every NUL character, not only trailing padding, so {'a','\0','b','\0'} gives
            // ab. A null array gives an empty string.
            return new string(Char).Replace("\0", "");
        }
        #endregion

        #region 从路径中返回文件名
        public static string GetFileName(string FileUrl)
        {
            for (int i = FileUrl.Length - 1; i > -1; i--)
            {
                if (FileUrl.Substring(i, 1) == "/")
                {
                    return FileUrl.Substring(i + 1);
                }
            }
            return string.Empty;
        }
        #endregion

        #region 判断版本是否在更新区间中
        /// <summary>
        /// LowVersion 列出更新区间内的版本。只有与其中某个版本号整体相同才算在区间中，
        /// 某个版本号的一部分（如 1.0.0 之于 1.0.0.0）或空版本都不算
        /// </summary>
        public static bool IsInLowVersion(string lowVersion, string version)
        {
            return !string.IsNullOrEmpty(version) && Array.IndexOf(Regex.Split(lowVersion, @"[^\w.]+"), version) >= 0;
        }
        #endregion

        #region 获取产品中文名
        /// <summary>
        /// Maps an internal product name to its display name by exact, case-sensitive match. Any
        /// other name gets the generic other-component label.
        /// </summary>
        public static string GetProductCHNName(string productEnName)
        {
            switch (productEnName)
            {
                case "Security":
                    return "iKeeper服务器控制台";
                case "Control":
                    return "iKeeper实名管理";
                case "FeeCenter":
                    return "计费中心";
                case "SiteUpdater":
                    return "iKeeper在线升级程序";
                case "UpgCli":
                    return "终端升级程序";
                case "Clisvc":
                    return "终端安全组件";
                case "UpgSvr":
                    return "服务端的终端升级组件";
                default:
                    return "其它组件";
            }
        }

        /// <summary>
        /// source picks the table: VersionForm gives the long names and MainForm the short ones.
        /// Both tables map SiteUpdater and TermUpdater to one label and send UpgCli, Clisvc and
        /// UpgSvr to the generic label. Any other source returns null, and a null source throws.
        /// </summary>
        public static string GetProductCHNName(string productEnName,string source)
        {
            if (source.Equals("VersionForm"))
            {
                switch (productEnName)
                {
                    case "Security":
                        return "iKeeper服务器控制台";
                    case "Control":
                        return "iKeeper实名管理";
                    case "FeeCenter":
                        return "计费中心";
                    case "SiteUpdater":
                        return "iKeeper在线升级程序";
                    case "TermUpdater":
                        return "iKeeper在线升级程序";
                    default:
                        return "其它组件";
                }
            }
            else if (source.Equals("MainForm"))
            {
                switch (productEnName)
                {
                    case "Security":
                        return "安全组件";
                    case "Control":
                        return "实名组件";
                    case "FeeCenter":
                        return "计费组件";
                    case "SiteUpdater":
                        return "升级组件";
                    case "TermUpdater":
                        return "升级组件";
                    default:
                        return "其它组件";
                }
            }

            return null;
        }
        #endregion

        #region 获取操作系统版本
        /// <summary>
        /// Combines the WMI Win32_OperatingSystem Caption with Environment.OSVersion in brackets,
        /// as Caption [platform string]. The loop keeps the last instance's Caption, and with no
        /// instances only the bracketed part remains. Any WMI failure, or a null Caption, returns
        /// an empty string.
        /// </summary>
        public static string GetOSVersion()
        {
            try
            {
                string platformVersion = System.Environment.OSVersion.ToString();
                ManagementObjectSearcher ms = new ManagementObjectSearcher(new SelectQuery("Win32_OperatingSystem"));
                ManagementObjectCollection moc = ms.Get();
                string OSVersion = null;
                foreach (ManagementObject mo in moc)
                {
                    OSVersion = mo.GetPropertyValue("Caption").ToString();
                }
                return OSVersion + " [" + platformVersion + "]";
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region 计算校验和
        /// <summary>
        /// Two's-complement byte checksum, returned as two lowercase hex digits. For bytes 0x01 and
        /// 0x02 the sum is 3, and 0x100 - 3 = 0xfd gives "fd". A sum of 0 gives "00". An empty
        /// array throws at data[0].
        /// </summary>
        public static string GetVerifySum(byte[] data)
        {
            int i;
            int sum = data[0];

            for (i = 1; i < data.Length; i++)
            {
                sum += data[i];
                // Masking after each addition keeps the running sum within a byte: 0xff plus 0x02
                // is 0x101, masked to 0x01. The total is therefore the byte sum modulo 256.
                sum &= 0xff;
            }

            sum = (0x100 - (sum & 0xff)) & 0xff;
            return string.Format("{0:x2}", sum);
        }
        #endregion

        #region 创建3.0产品配置文件
        /// <summary>
        /// Fills an empty XmlDocument with a declaration, a config root, one TermProducts element,
        /// and one Product element per term. Each Product gets Version, Name, FileName, Path (the
        /// directory of FullFileName) and UpdateDate. The document must start empty, because
        /// appending a second root element throws. An empty termlist leaves TermProducts with no
        /// children. Readers find TermProducts by tag name, so the lowercase root name does not
        /// affect them.
        /// </summary>
        private static void CreateTermConfig(List<TermInfo> termlist, XmlDocument xmlDoc)
        {
            xmlDoc.AppendChild(xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", ""));
            xmlDoc.AppendChild(xmlDoc.CreateElement("config"));

            XmlElement termProductListNode = xmlDoc.CreateElement("TermProducts");
            xmlDoc.DocumentElement.AppendChild(termProductListNode);

            foreach (TermInfo term in termlist)
            {
                XmlNode termProductNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "Product", "");
                XmlAttribute attr = null;
                attr = xmlDoc.CreateAttribute("Version");
                attr.Value = term.HighVersion;
                termProductNode.Attributes.SetNamedItem(attr);
                attr = null;
                attr = xmlDoc.CreateAttribute("Name");
                attr.Value = term.ProductName;
                termProductNode.Attributes.SetNamedItem(attr);
                attr = null;
                attr = xmlDoc.CreateAttribute("FileName");
                attr.Value = term.FileName;
                termProductNode.Attributes.SetNamedItem(attr);
                attr = null;
                attr = xmlDoc.CreateAttribute("Path");
                attr.Value = Path.GetDirectoryName(term.FullFileName);
                termProductNode.Attributes.SetNamedItem(attr);
                attr = null;
                attr = xmlDoc.CreateAttribute("UpdateDate");
                attr.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                termProductNode.Attributes.SetNamedItem(attr);
                termProductListNode.AppendChild(termProductNode);
            }
        }
        #endregion
    }
}
