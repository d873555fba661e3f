/*
 * Starts the Windows Forms app: enables visual styles, reads a process id from args[1] (0 when
 * fewer than two arguments are given), and runs frmMain through a single-instance wrapper with all
 * the arguments.
 */
using System;
using System.Windows.Forms;

namespace coolMPlayer
{
    static class Program
    {
        /// <summary> 应用程序的主入口点：args[0] 为要播放的文件，args[1] 为加载界面的进程ID </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            int loadProcessId = args.Length > 1 ? System.Data.Cool.Coding.cStatic.Parse<int>(args[1], 0) : 0;
            new VideoPlayerHelper.SingleInstanceApplicationWrapper(new frmMain(loadProcessId, args)).Run(args);
        }
    }
}
