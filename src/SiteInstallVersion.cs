/*
 * Holds what HttpClient needs to install one downloaded site package: product name and type,
 * target version, executable and its parameter, install type and the saved file paths.
 * CompareToCurrVersion creates one per qualifying product and stores it under the product name.
 * Install reads these entries.
 */
namespace JallaVio
{
    class SiteInstallVersion
    {
        private string productName;
        private string productType;
        private string highVersion;
        private string executeFileName;
        private string parameter;
        private string installType;

        /// <summary>
        /// Every downloaded file path of the package, joined with ';' and without a trailing
        /// separator, e.g. "dir\a;dir\b" for two files.
        /// </summary>
        private string saveFileFullPath;

        public SiteInstallVersion(string ProductName, string ProductType, string HighVersion, string ExecuteFileName, string Parameter, string InstallType, string SaveFileFullPath)
        {
            /*
             * 保存产品信息，包括产品名称，所属类型（场所端或终端），产品版本号，可执行文件名，参数，是否直接隐藏安装
             */
            this.productName = ProductName;
            this.productType = ProductType;
            this.highVersion = HighVersion;
            this.executeFileName = ExecuteFileName;
            this.parameter = Parameter;
            this.installType = InstallType;
            this.saveFileFullPath = SaveFileFullPath;
        }

        #region 实体定义
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public string ProductType
        {
            get { return productType; }
            set { productType = value; }
        }

        public string HighVersion
        {
            get { return highVersion; }
            set { highVersion = value; }
        }

        public string ExecuteFileName
        {
            get { return executeFileName; }
            set { executeFileName = value; }
        }

        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// Install compares this exactly with "Hide" and "Display" and installs nothing for any
        /// other value.
        /// </summary>
        public string InstallType
        {
            get { return installType; }
            set { installType = value; }
        }

        public string SaveFileFullPath
        {
            get { return saveFileFullPath; }
            set { saveFileFullPath = value; }
        }
        #endregion
    }
}
