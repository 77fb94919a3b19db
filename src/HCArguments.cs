/*
 * Mutable holder for one product's update check: its type and name, low and high version strings,
 * a status from StatusEnum, and an error message.
 */
namespace JallaVio
{
    class HCArguments
    {
        /// <summary>
        /// Values run from None = 0 through Error = 6 in the listed order.
        /// </summary>
        public enum StatusEnum { 
            None,       //--无
            Scanning,    //--正在搜索
            Comaparing,  //--比较中
            Found,       //--检测到
            DownLoading, //--正在下载文件
            DownLoaded,  //--下载
            Error        //--出错
        };

        #region 成员变量定义
        private string productType;
        private string productName;
        private string lowVersion;
        private string highVersion;
        private StatusEnum downLoadStatus;
        private string errorMsg;
        #endregion

        #region 成员属性定义
        public string ProductType
        {
            get { return productType; }
            set { productType = value; }
        }

        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public string LowVersion
        {
            get { return lowVersion; }
            set { lowVersion = value; }
        }

        public string HighVersion
        {
            get { return highVersion; }
            set { highVersion = value; }
        }

        /// <summary>
        /// Status reads and writes the downLoadStatus field. A new instance starts at None, the
        /// enum's zero value.
        /// </summary>
        public StatusEnum Status
        {
            get { return downLoadStatus; }
            set { downLoadStatus = value; }
        }

        public string ErrorMsg
        {
            get { return errorMsg; }
            set { errorMsg = value; }
        }
        #endregion
    }
}
