/*
 * Holds one host's update record: its network identity, product name, a version range and an
 * update status, exposed through plain get/set properties that do no validation.
 */
namespace JallaVio
{
    class HSArguments
    {
        /// <summary>
        /// Live is 0, so a new HSArguments reports UpdateStatus Live until it is set.
        /// </summary>
        public enum UpdateStatusEnum { Live = 0, Ready, Updating, Updated };

        /// <summary>
        /// Every string field stays null until its property is assigned.
        /// </summary>
        private string ip;
        private string computerName;
        private string mac;
        private string productName;
        /// <summary>
        /// Both versions are kept as strings, and nothing here checks that LowVersion is below
        /// HighVersion.
        /// </summary>
        private string lowVersion;
        private string highVersion;
        private UpdateStatusEnum updateStatus;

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

        public string Mac
        {
            get { return mac; }
            set { mac = value; }
        }

        /// <summary>
        /// 产品名称，唯一标识一个产品
        /// </summary>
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

        public UpdateStatusEnum UpdateStatus
        {
            get { return updateStatus; }
            set { updateStatus = value; }
        }
    }
}
