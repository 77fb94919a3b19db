// Stand-in for the site's Security product, another program of the suite, which SiteUpdater
// loads through ProductInfo (Dll="Security.exe") to learn its version and the site id.
// It answers from Security.ini beside it (lines Version=... and SiteId=...), and false where
// the file or the value is missing.
// Run with a version as its argument, it is the Security package's installer: SiteUpdater runs it
// from Download\Site\Security\<version>\ under the site program's folder, and it writes that version
// into the installed Security's Security.ini there, as a real installer changes what the product reports.
using System.IO;
using System.Reflection;
using System.Text;

class Security
{
    static void Main(string[] args)
    {
        if (args.Length == 0)
            return;

        string installed = Path.Combine(Folder, "..", "..", "..", "..", "Security.ini");
        string[] lines = File.ReadAllLines(installed);
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].StartsWith("Version="))
                lines[i] = "Version=" + args[0];
        }
        File.WriteAllLines(installed, lines);
    }

    static string Folder
    {
        get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
    }

    static string SettingsFile
    {
        get { return Path.Combine(Folder, "Security.ini"); }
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
        pszDirectory.Append(Folder);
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
