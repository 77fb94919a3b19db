/*
 * Loads the assembly named by a site product's Dll entry and answers the IProduct queries by
 * calling a public static method of the same name on the type whose name equals the product name.
 * LoadProduct must succeed first, because it is what stores that type in productType. Every Soft*
 * method goes through Call, which turns any exception into false, including a missing type or a
 * missing method. The StringBuilder methods create a builder with capacity dwSize and pass it in,
 * so the product method fills it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace JallaVio
{
    /// <summary>
    /// 场所端产品信息：按 SiteUpdater.cfg 中的 Dll 属性加载产品程序集，调用与产品同名类的同名静态方法
    /// </summary>
    class ProductInfo : IProduct
    {
        /// <summary>
        /// Stays null until LoadProduct finds a matching type; Call then throws on the null type
        /// and returns false.
        /// </summary>
        private Type productType = null;

        /// <summary>
        /// 加载产品，产品、文件或类不存在时返回 false
        /// </summary>
        public bool LoadProduct(string productName)
        {
            try
            {
                SiteProduct product = Common.GetSiteProduct(productName);
                if (product == null)
                {
                    return false;
                }

                string dllFile = Path.Combine(Application.StartupPath, product.Dll);
                if (!File.Exists(dllFile))
                {
                    return false;
                }

                // Only the simple type name is compared, case-sensitively, so the first type named
                // after the product, in any namespace, is used.
                foreach (Type type in Assembly.LoadFrom(dllFile).GetTypes())
                {
                    if (type.Name.Equals(productName))
                    {
                        productType = type;
                        return true;
                    }
                }
            }
            catch
            { }

            return false;
        }

        public bool SoftGetVersion(out StringBuilder pszVersion, uint dwSize, bool fValidate)
        {
            pszVersion = new StringBuilder((int)dwSize);
            return Call("SoftGetVersion", pszVersion);
        }

        public bool SoftGetDirectory(out StringBuilder pszDirectory, uint dwSize)
        {
            pszDirectory = new StringBuilder((int)dwSize);
            return Call("SoftGetDirectory", pszDirectory);
        }

        public bool SoftGetId(out StringBuilder pszId, uint dwSize)
        {
            pszId = new StringBuilder((int)dwSize);
            return Call("SoftGetId", pszId);
        }

        public bool SoftCanDownload()
        {
            return Call("SoftCanDownload");
        }

        public bool SoftCanSetup()
        {
            return Call("SoftCanSetup");
        }

        /// <summary>
        /// 调用产品类的公共静态方法，任何失败都返回 false
        /// </summary>
        private bool Call(string methodName, params object[] args)
        {
            try
            {
                // A null target needs a static method, and a non-bool result makes the cast throw,
                // which yields false.
                return (bool)productType.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
            }
            catch
            {
                return false;
            }
        }
    }
}
