/*
 * Appends timestamped lines to one of three daily log files under Common.LOG_ROOT, picked by log
 * type. The shared lock keeps request threads and the scan timer from writing to the files at the
 * same time.
 */
using System;
using System.IO;
using System.Text;

namespace JallaVio
{
    static class LogWriter
    {
        public static object LogLock = new object();

        public enum LogTypeEnum
        {
            SITE_LOG = 1,
            TERM_LOG = 2,
            DEBUG_LOG = 3
        }

        public static void WriteLog(LogTypeEnum logtype, string msg)
        {
            lock (LogLock)
            {
                // Nothing is logged unless a "log" folder exists beside the executable, although
                // the files themselves go to Common.LOG_ROOT.
                if (Directory.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "log")))
                {
                    StreamWriter sw = null;
                    StringBuilder sb = new StringBuilder();
                    // Each entry is one line: the time as yyyy-MM-dd HH:mm:ss, a full-width colon,
                    // then the message.
                    sb.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "：" + msg);

                    if (logtype == LogTypeEnum.SITE_LOG)
                    {
                        // File names begin with the current day as yyyyMMdd, so each type starts a
                        // new file every day.
                        sw = File.AppendText(Path.Combine(Common.LOG_ROOT, DateTime.Now.ToString("yyyyMMdd") + "_SiteLog.txt"));
                    }
                    else if (logtype == LogTypeEnum.TERM_LOG)
                    {
                        sw = File.AppendText(Path.Combine(Common.LOG_ROOT, DateTime.Now.ToString("yyyyMMdd") + "_TermLog.txt"));
                    }
                    else if (logtype == LogTypeEnum.DEBUG_LOG)
                    {
                        sw = File.AppendText(Path.Combine(Common.LOG_ROOT, DateTime.Now.ToString("yyyyMMdd") + "_Debug.txt"));
                    }
                    sw.Write(sb.ToString());
                    sw.Close();
                }
            }
        }
    }
}
