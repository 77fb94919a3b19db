using System.Text;

namespace JallaVio
{
    /// <summary>
    /// Each getter fills a buffer sized by dwSize and returns false on failure.
    /// </summary>
    interface IProduct
    {
        /// <summary>
        /// 获取软件版本
        /// </summary>
        bool SoftGetVersion(out StringBuilder pszVersion, uint dwSize, bool fValidate);

        /// <summary>
        /// 获取安装目录
        /// </summary>
        bool SoftGetDirectory(out StringBuilder pszDirectory, uint dwSize);

        /// <summary>
        /// 获取唯一ID
        /// </summary>
        bool SoftGetId(out StringBuilder pszId, uint dwSize);

        /// <summary>
        /// 是否支持自动下载
        /// </summary>
        bool SoftCanDownload();

        /// <summary>
        /// 是否支持自动安装
        /// </summary>
        bool SoftCanSetup();
    }
}
