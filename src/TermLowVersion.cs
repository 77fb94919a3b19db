/*
 * Plain record of the version a terminal reports for one product, keyed by IP and ProductName.
 * Common creates, finds and removes these records in its TermLowVersions list, matching both keys
 * case-sensitively.
 */
namespace JallaVio
{
    class TermLowVersion
    {
        #region 成员变量定义
        private string ip;
        private string computerName;
        private string productName;
        private string lowVersion;
        #endregion

        #region 成员属性定义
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
        #endregion
    }
}
