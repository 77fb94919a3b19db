/*
 * Starts the manager form only if no other process with the same name is running; otherwise Main
 * returns without showing anything.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace JallaVio
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点，只允许运行一个实例
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The count includes this process, so a value of 1 means no other instance is running.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length < 2)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmManager());
            }
        }
    }
}
