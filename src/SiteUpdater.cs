/*
 * Answers an updater's queries about the installed software. Each text query appends its answer to
 * a StringBuilder supplied by the caller and returns a bool. The yes/no queries return a fixed
 * answer. SiteProduct and TermInfo are plain property bags with no validation, each property
 * backed by its own private field.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace JallaVio
{
    class SiteUpdater
    {
        /// <summary> 获取软件版本
        /// <param name="pszVersion">[in\out] 最大长度 20</param>
        /// </summary>
        /// <returns></returns>
        public static bool SoftGetVersion(StringBuilder pszVersion)
        {
            try
            {
                // Any exception, from the lookup, from reading Version, or from a null builder,
                // returns false. A null Version appends nothing and still returns true.
                string version = Common.GetSiteProduct("SiteUpdater").Version;
                pszVersion.Append(version);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary> 获取软件安装路径
        /// <param name="pszDirectory">[in\out] 最大长度 260</param>
        ///</summary>
        ///<returns></returns>
        public static bool SoftGetDirectory(StringBuilder pszDirectory)
        {
            string directory = Application.StartupPath;
            // Appends to whatever the builder already holds rather than replacing it. Unlike
            // SoftGetVersion there is no try block, so a null builder throws to the caller.
            pszDirectory.Append(directory);

            return true;
        }

        ///<summary> 取得软件厂家编号
        ///<param name="pszId">[in\out] 最大长度 260</param>
        ///</summary>
        ///<returns></returns>
        public static bool SoftGetId(StringBuilder pszId)
        {
            // Appending an empty string leaves the builder unchanged, and the method always
            // reports success.
            pszId.Append("");
            return true;
        }

        ///<summary> 是否允许更新
        /// </summary>
        ///<returns>允许返回：true；不允许需要用户手工下载：false</returns>
        public static bool SoftCanDownload()
        {
            // Fixed result; no setting or state is consulted.
            return true;
        }

        /// <summary> 是否允许安装
        /// </summary>
        /// <returns>允许返回true；不允许客户端弹出框让客户手工覆盖安装：false</returns>
        public static bool SoftCanSetup()
        {
            // Fixed result, like SoftCanDownload.
            return true;
        }

        
    }

    /// <summary>
    /// 产品类
    /// </summary>
    class SiteProduct
    {
        /// <summary>
        /// Both the string fields here and UpdateDate are stored as given; none of them is parsed
        /// or checked.
        /// </summary>
        private string name;
        private string dll;
        private string version;
        private string updateDate;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Dll
        {
            get { return dll; }
            set { dll = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string UpdateDate
        {
            get { return updateDate; }
            set { updateDate = value; }
        }
    }

    /// <summary>
    /// 终端信息类
    /// </summary>
    class TermInfo
    {
        private string ip;
        private string computerName;

        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }

        public string ComputerName
        {
            get { return computerName; }
            set { computerName = value; }
        }

        private string productName;

        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        private string highVersion;

        public string HighVersion
        {
            get { return highVersion; }
            set { highVersion = value; }
        }

        private string fileName;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private string fullFileName;

        public string FullFileName
        {
            get { return fullFileName; }
            set { fullFileName = value; }
        }

        /// <summary>
        /// Kept separately from PacketCount; nothing in this class ties the file length to the
        /// number of packets.
        /// </summary>
        private long fileLength;

        public long FileLength
        {
            get { return fileLength; }
            set { fileLength = value; }
        }

        private int packetCount;

        public int PacketCount
        {
            get { return packetCount; }
            set { packetCount = value; }
        }

        /// <summary>
        /// Held as a raw string; no date format is enforced.
        /// </summary>
        private string updateDate;

        public string UpdateDate
        {
            get { return updateDate; }
            set { updateDate = value; }
        }
    }
}
