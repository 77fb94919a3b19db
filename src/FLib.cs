/*
 * Declares native entry points for reading a site ID from a directory and validating vendor
 * credentials.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace JallaVio
{
    static class FLib
    {
        #region 库函数

        /// <summary>
        /// EntryPoint "#2" binds by export ordinal 2, not by name; the caller passes a
        /// StringBuilder and its capacity as dwSize.
        /// </summary>
        [DllImport("clilist.dll", CharSet = CharSet.Ansi, EntryPoint="#2")]
        public static extern int CliGetSiteId(string pszDirectory, StringBuilder pszId, uint dwSize);

        [DllImport(@"VndValid.dll", CharSet = CharSet.Ansi)]
        public static extern int VenderValidate(int iVenderID, string sVenderID, string sVenderPwd, ref int iErrorID);

        #endregion
    } 
}
