using System.Diagnostics;

namespace coolMPlayer
{
    /// <summary>
    /// 系统浏览器：网址交给 Process.Start（Windows 的默认浏览器）；Mono 在 Linux 上的 ShellExecute 找不到网址的处理程序，
    /// 此时交给 freedesktop 的 xdg-open。没有可用的浏览器时返回 false，不抛出，程序照常运行。
    /// </summary>
    internal static class SystemBrowser
    {
        internal static bool Open(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            try
            {
                using (Process.Start(url)) return true;
            }
            catch { }
            try
            {
                using (Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "%22") + "\"") { UseShellExecute = false })) return true;
            }
            catch { return false; }
        }
    }
}
