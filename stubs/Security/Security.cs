// Stand-in for the site's Security product, another program of the suite, which SiteUpdater
// loads through ProductInfo (Dll="Security.exe") to learn its version and the site id.
// It answers from Security.ini beside it (lines Version=... and SiteId=...), and false where
// the file or the value is missing.
using System.IO;
using System.Reflection;
using System.Text;

class Security
{
    static void Main()
    {
    }

    static string SettingsFile
    {
        get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Security.ini"); }
    }

    static string ReadSetting(string key)
    {
        if (!File.Exists(SettingsFile))
            return null;

        foreach (string line in File.ReadAllLines(SettingsFile))
        {
            if (line.StartsWith(key + "="))
                return line.Substring(key.Length + 1);
        }
        return null;
    }

    static bool Answer(string key, StringBuilder sb)
    {
        string value = ReadSetting(key);
        if (string.IsNullOrEmpty(value))
            return false;

        sb.Append(value);
        return true;
    }

    public static bool SoftGetVersion(StringBuilder pszVersion)
    {
        return Answer("Version", pszVersion);
    }

    public static bool SoftGetDirectory(StringBuilder pszDirectory)
    {
        pszDirectory.Append(Path.GetDirectoryName(SettingsFile));
        return true;
    }

    public static bool SoftGetId(StringBuilder pszId)
    {
        return Answer("SiteId", pszId);
    }

    public static bool SoftCanDownload()
    {
        return true;
    }

    public static bool SoftCanSetup()
    {
        return true;
    }
}
