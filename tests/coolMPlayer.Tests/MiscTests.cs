/*
 * Tests the remaining main-window features: the options dialog, feedback, offline diagnosis, the
 * about box, external links, server commands and start tips. It also starts and closes a separate
 * copy of the program. In-process tests post clicks with Post and PostClick and put config keys
 * back with Keep. Tests that need server data start server.py through OwnServer with extra JSON
 * merged in. Process-level tests install a Copy in temp folders and start it under mono with its
 * own TMPDIR. X drives the copy's windows from outside through libX11, while PlayersOf finds its
 * mpv children through /proc.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using config = System.Data.Cool.config;
using System.Data.Cool.Coding;
using Xunit;

namespace coolMPlayer.Tests
{
    /// <summary> 选项设置, 在线反馈, 我为什么离线, 关于, links, server commands, start-up and closing. </summary>
    public class MiscTests
    {
        /// <summary>
        /// Five directories above the test output folder; the server script and its data are found
        /// under stubs there.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../"));
        static config Cfg { get { return config.currentConfig; } }

        /// <summary>
        /// The action runs later on the UI thread, so a modal box it opens does not block the test,
        /// which answers it.
        /// </summary>
        static void Post(Action a) { Ui.Do(() => { Ui.Main.BeginInvoke(a); }); }
        static void PostClick(string item) { Post(() => Ui.Get<ToolStripItem>(Ui.Main, item).PerformClick()); }
        /// <summary>
        /// The GUID suffix makes each folder unique, so repeated runs do not collide.
        /// </summary>
        static string Tmp(string name) { string d = Path.Combine(Path.GetTempPath(), "misc-" + name + "-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); return d; }
        /// <summary>
        /// Polls every 100 ms for up to seconds and returns false on timeout.
        /// </summary>
        static bool Wait(Func<bool> f, int seconds = 15) { for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100)) if (f()) return true; return false; }

        /// <summary> Settings of the exe's config, put back as they were by Dispose. </summary>
        sealed class Keep : IDisposable
        {
            readonly string[] keys; readonly string[] values;
            /// <summary>
            /// Values are read when the object is built; null means the key was absent.
            /// </summary>
            public Keep(params string[] keys) { this.keys = keys; values = keys.Select(k => Cfg.appSettings<string>(k, null)).ToArray(); }
            /// <summary>
            /// Keys that were absent are deleted, the others are written back with their old
            /// values.
            /// </summary>
            public void Dispose() { for (int i = 0; i < keys.Length; i++) if (values[i] == null) Cfg.appSettingsDelete(keys[i]); else Cfg.appSettingsAddOrUpdate(keys[i], values[i]); }
        }

        /// <summary> An own course server stand-in with json added to a copy of its data (ServerUrl points at it until Dispose). </summary>
        sealed class OwnServer : IDisposable
        {
            public readonly string Url, Data; readonly Process proc; readonly Keep keep = new Keep("ServerUrl");
            public OwnServer(string json, bool point = true)
            {
                // Port 0 gives a free port, which is released at once for the server process to
                // bind.
                var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
                string data = File.ReadAllText(Path.Combine(Root, "stubs/CourseServer/data.json"));
                Data = Path.Combine(Tmp("server"), "data.json");
                json = json.Trim(); data = data.Trim();   // later keys win
                // Both texts are JSON objects, so dropping data's closing brace and json's opening
                // brace joins them into one. For example, {"a":1} and {"b":2} become
                // {"a":1,"b":2}.
                File.WriteAllText(Data, data.Substring(0, data.Length - 1) + "," + json.Substring(1));
                // python3 is started from PATH and its standard error is redirected.
                proc = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --data \"{2}\"", Path.Combine(Root, "stubs/CourseServer/server.py"), port, Data)) { UseShellExecute = false, RedirectStandardError = true });
                Url = "http://127.0.0.1:" + port + "/bfq.ashx";
                // Waits up to 10 s until the port accepts a connection, so requests do not race
                // the server's start.
                Assert.True(Wait(() => { try { using (var c = new TcpClient("127.0.0.1", port)) return true; } catch { return false; } }, 10));
                // With point false, the running program's ServerUrl is left alone, for tests that
                // point a Copy at the server themselves.
                if (point) Cfg.appSettingsAddOrUpdate("ServerUrl", Url);
            }
            /// <summary>
            /// ServerUrl is restored first; errors from Kill, such as when the process has already
            /// exited, are ignored.
            /// </summary>
            public void Dispose() { keep.Dispose(); try { proc.Kill(); proc.WaitForExit(); } catch { } proc.Dispose(); Directory.Delete(Path.GetDirectoryName(Data), true); }
        }

        [Fact]
        public void SettingsDialogSavesOnOkOnlyAndTheNextFileUsesThem()
        {
            using (new Keep("vo", "ao", "cache", "mplayerArgs", "spServerIndex", "spSaveDir"))
            {
                // Opens the dialog, fills the same values every time, presses the given button and
                // waits until the dialog is gone.
                Action<string> fill = button =>
                {
                    Ui.Click("选项设置ToolStripMenuItem");
                    var f = Ui.Do(() => Application.OpenForms.OfType<frmSettings>().Single());
                    Ui.Do(() =>
                    {
                        Ui.Get<TextBox>(f, "txtVo").Text = "xv"; Ui.Get<TextBox>(f, "txtAo").Text = "null";
                        Ui.Get<NumericUpDown>(f, "numCache").Value = 2048; Ui.Get<TextBox>(f, "txtArgs").Text = "--mute=yes";
                        Ui.Get<NumericUpDown>(f, "numServer").Value = 3;
                        Ui.Get<Button>(f, button).PerformClick();
                    });
                    Assert.True(Ui.WaitFor(() => !Application.OpenForms.OfType<frmSettings>().Any()));
                };
                fill("btnCancel");
                // Cancel left vo unchanged.
                Assert.NotEqual("xv", VideoPlayerHelper.vo);
                fill("btnOK");
                // After OK, the five static fields hold the values entered.
                Assert.Equal(new object[] { "xv", "null", 2048, "--mute=yes", 3 },
                    new object[] { VideoPlayerHelper.vo, VideoPlayerHelper.ao, VideoPlayerHelper.cache, VideoPlayerHelper.mplayerArgs, VideoPlayerHelper.videoServerIndex });
                // The player's arguments for the next file use the saved values; cache 2048
                // becomes --demuxer-max-bytes=2048KiB.
                string args = Ui.Do(() => Ui.Get<MPlayer>(Ui.Main, "mpv").BuildArgs("next.mp4"));
                foreach (string a in new[] { "--vo=xv", "--ao=null", "--demuxer-max-bytes=2048KiB", "--mute=yes" }) Assert.Contains(a, args);
            }
        }

        [Fact]
        public void FeedbackChecksItsFieldsPostsToTheAuthorAndShowsTheReply()
        {
            // The server data holds the reply encrypted with EnFast, and the window must show it
            // decrypted.
            string reply = Encrypt.EnFast("收到，谢谢反馈");
            // The login token is saved and restored in finally, since the test signs in by setting
            // it directly.
            string token = Info.LoginToken;
            using (new Keep("u"))
            using (var server = new OwnServer("{\"replies\":{\"lisi\":{\"dtReply\":\"2030-01-01 08:00:00\",\"reply\":\"" + reply + "\"}}}"))
            {
                try
                {
                    config.u = "lisi"; Info.LoginToken = Encrypt.EnMD5("lisi");   // signed in as lisi
                    Ui.Click("在线反馈ToolStripMenuItem");
                    var f = Ui.Do(() => Application.OpenForms.OfType<frmIM>().Single());
                    Func<string, string> text = n => Ui.Do(() => Ui.Get<Control>(f, n).Text);
                    Action<string, string> post = (msg, link) => Post(() => { Ui.Get<TextBox>(f, "txtMsg").Text = msg; Ui.Get<TextBox>(f, "txtLink").Text = link; Ui.Get<Button>(f, "btnPost").PerformClick(); });
                    Assert.Equal("您的用户标识：lisi_" + pcInfo.HardwareCode, text("txtUserInfo"));
                    // A whitespace-only message is rejected.
                    post(" ", "qq:12345");
                    Assert.NotNull(Ui.Answer(DialogResult.OK, 10, "亲，要端正态度！"));
                    // A contact of "qq1" is refused, while "qq:12345" passes below.
                    post("test", "qq1");
                    Assert.Contains("请输入有效的联系方式！", Ui.Answer(DialogResult.OK, 10, "提示"));
                    post("test", "qq:12345");   // plain text, shown as it is
                    Assert.True(Ui.WaitFor(() => Ui.Get<Control>(f, "txtMsgList").Text.Contains("test")));
                    // The user's own message is shown prefixed with "我 ".
                    Assert.StartsWith("我 ", text("txtMsgList"));
                    // The server keeps received messages beside its data file, with the
                    // .messages.json extension.
                    string kept = File.ReadAllText(Path.ChangeExtension(server.Data, ".messages.json"));
                    Assert.Contains("\"u\": \"lisi\"", kept); Assert.Contains("test", kept); Assert.Contains("qq:12345", kept);
                    // The reply shows up with its sender and time within 10 s.
                    Assert.True(Ui.WaitFor(() => Ui.Get<Control>(f, "txtMsgList").Text.Contains("velvarix 2030-01-01 08:00:00"), 10));
                    Assert.Contains("收到，谢谢反馈", text("txtMsgList"));
                    Ui.Do(() => f.Close());
                    Ui.Click("在线反馈ToolStripMenuItem");   // the contact is kept for this user
                    f = Ui.Do(() => Application.OpenForms.OfType<frmIM>().Single());
                    Assert.Equal("qq:12345", text("txtLink"));
                    Ui.Do(() => f.Close());   // closed, neither window asks for replies any more
                    // After the windows close, ServerUrl points at a listener that records the
                    // first line of every request for 8 s. The absence of act=f& shows that no
                    // window polls for replies; the 2 s read timeout and ignored IOException keep
                    // one silent client from stalling the loop.
                    var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
                    Cfg.appSettingsAddOrUpdate("ServerUrl", "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/bfq.ashx");
                    string asked = "";
                    for (var end = DateTime.Now.AddSeconds(8); DateTime.Now < end; Thread.Sleep(100))
                        while (l.Pending()) using (var c = l.AcceptTcpClient()) { c.ReceiveTimeout = 2000; try { asked += new StreamReader(c.GetStream()).ReadLine(); } catch (IOException) { } }
                    l.Stop();
                    Assert.DoesNotContain("act=f&", asked);
                }
                finally
                {
                    Info.LoginToken = token;
                    // Closes any feedback window still open if an assertion failed.
                    Ui.Do(() => { foreach (var im in Application.OpenForms.OfType<frmIM>().ToList()) im.Close(); });
                }
            }
        }

        [Fact]
        public void OfflineDiagnosisPingsTheVideoHostsAndShowsTheServersAnswerOrError()
        {
            Func<string> diagnose = () =>
            {
                PostClick("我为什么离线ToolStripMenuItem");
                Ui.Answer(DialogResult.OK, 10, "诊断最多耗时2分钟，请耐心等待…");   // (closes itself after 2 s)
                string report = Ui.Answer(DialogResult.OK, 60, "诊断结果或服务器返回值：");
                // Exactly 11 report lines ping a host containing "f4v.".
                Assert.Equal(11, report.Split('\n').Count(l => l.Contains("ping ") && l.Contains("f4v.")));
                Assert.Contains("您当前最快的服务器", report);
                return report;
            };
            // With the configured server reachable, its answer appears in the report.
            Assert.Contains("233网校课程服务器", diagnose());
            using (new Keep("ServerUrl"))
            {
                // With a refused port, the report shows the connection error instead of the
                // server's answer.
                var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
                Cfg.appSettingsAddOrUpdate("ServerUrl", "http://127.0.0.1:" + port + "/bfq.ashx");
                string report = diagnose();
                Assert.DoesNotContain("233网校课程服务器", report);
                Assert.Contains("refused", report, StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndUnregistered()
        {
            Assert.False(VideoPlayerHelper.hasReg);   // the stand-in's regChk never registers
            PostClick("关于ToolStripMenuItem");
            // Answers the box whose title is the program's name with the hotline.
            string box = Ui.Answer(DialogResult.OK, 10, "233网校播放器 [客服热线：4000-000-000]");
            Assert.Contains("您的版本：2015-02-11_", box);
            // The version line ends with the unregistered mark.
            Assert.EndsWith(" [未注册]", box);
        }

        [Fact]
        public void LinksGoToTheSystemsBrowserAndWithoutOneTheProgramGoesOn()
        {
            // The script put first on PATH as xdg-open appends each URL it receives to seen.txt,
            // so opened links can be counted.
            string bin = Tmp("browser"), seen = Path.Combine(bin, "seen.txt"), path = Environment.GetEnvironmentVariable("PATH");
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + seen + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            var browser = Ui.Get<ExtendedWebBrowser2.ExtendedWebBrowser>(Ui.Main, "browser");
            // The current video and page are saved; the video is restored in finally and the page
            // is compared below.
            var shipin = VideoPlayerHelper.current.shipin; var page = Ui.Do(() => browser.Url);
            try
            {
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                Ui.Click("在线帮助ToolStripMenuItem");
                Ui.Click("注册ToolStripMenuItem");
                Ui.Call(Ui.Main, "会员中心ToolStripMenuItem_Click", null, EventArgs.Empty);
                Ui.Do(() => Ui.Get<ToolStripItem>(Ui.Main, "转到网站ToolStripMenuItem").Tag = "http://www.vendor.example/cpa/");   // as the link's menu sets it
                Ui.Click("转到网站ToolStripMenuItem");
                // A video-list 'lx' link leads to an external URL carrying the course id.
                Ui.Do(() => browser.Navigate(new Uri(VideoPlayerHelper.UriIndex.AbsoluteUri + "?i=90001&a=lx")));   // gL(90001,'lx') of a video list
                string[] want = { "http://www.school.example/about/help/player/", "http://learn.school.example/search/register/",
                    "http://learn.school.example/search/UserCenter/", "http://www.vendor.example/cpa/",
                    "http://learn.school.example/search/usercenter/Server/studyServer.asp?act=getexam&method=redirect&dcourseid=90001" };
                // Waits until all five URLs are written; the comparison is sorted, so the order in
                // which they open does not matter.
                Assert.True(Wait(() => File.Exists(seen) && File.ReadAllLines(seen).Length == want.Length, 10));
                Assert.Equal(want.OrderBy(x => x), File.ReadAllLines(seen).OrderBy(x => x));
                // Links open outside, so the browser pane stays on its page.
                Assert.Equal(page, Ui.Do(() => browser.Url));   // the page stays
                Environment.SetEnvironmentVariable("PATH", Tmp("nobrowser"));   // no browser at all: nothing happens, no error
                Ui.Click("在线帮助ToolStripMenuItem");
                Ui.Click("注册ToolStripMenuItem");
                // With no xdg-open at all, the main window stays and no message box opens.
                Assert.True(Ui.Do(() => Ui.Main.Visible && !Application.OpenForms.OfType<System.Windows.Skins.Forms.MessageBoxEx>().Any()));
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); VideoPlayerHelper.current.shipin = shipin; }
        }

        [Fact]
        public void ServerCommandsMatchUserHardwareCodeAndVersion()
        {
            string hd = pcInfo.HardwareCode, v = valConst.assemblyDateTimeStr, file = Path.Combine(Tmp("cmd"), "1.dalsatec");
            // Sends a SetCfg command with the given user list, excluded users, hardware codes and
            // versions through doServerCmd. It reports whether the command ran by checking that
            // miscCmdKey became "1"; the key is deleted first so an earlier run does not count.
            Func<string, string, string, string, bool> runs = (u, uN, h, ver) =>
            {
                Cfg.appSettingsDelete("miscCmdKey");
                string json = string.Format("{{\"u\":\"{0}\",\"uN\":\"{1}\",\"hdcode\":\"{2}\",\"v\":\"{3}\",\"act\":\";SetCfg;\",\"K\":\"miscCmdKey\",\"V\":\"1\"}}", u, uN, h, ver);
                // doServerCmd returns true for these SetCfg commands whether or not they match.
                Assert.True((bool)Ui.Call(Ui.Main, "doServerCmd", json, "x"));
                return Cfg.appSettings("miscCmdKey") == "1";
            };
            using (new Keep("u", "miscCmdKey"))
            {
                config.u = "lisi";
                // "*" matches any user, machine and version.
                Assert.True(runs("*", "", "*", "*"));
                // Lists in ;a;b; form match when they hold the current value, here with the user
                // name in different case; a uN list without the user excludes nobody.
                Assert.True(runs(";zhangsan;LiSi;", ";zhangsan;", ";x;" + hd + ";", ";2000-01-01;" + v + ";"));
                // An empty user list matches nobody.
                Assert.False(runs("", "", "*", "*"));
                Assert.False(runs(";zhangsan;", "", "*", "*"));
                // uN lists users the command skips; naming the current user stops it.
                Assert.False(runs("*", ";lisi;", "*", "*"));
                // The code followed by an extra 0 does not match, so list items are compared
                // whole.
                Assert.False(runs("*", "", ";" + hd + "0;", "*"));
                Assert.False(runs("*", "", "", "*"));
                Assert.False(runs("*", "", "*", ";2000-01-01;"));
                File.WriteAllText(file, "x");   // DelAll233: the downloaded file is deleted and not played
                // For DelAll233 the handler returns false, and the given file is removed.
                Assert.False((bool)Ui.Call(Ui.Main, "doServerCmd", "{\"u\":\"*\",\"hdcode\":\"*\",\"v\":\"*\",\"act\":\";DelAll233;\"}", file));
                Assert.False(File.Exists(file));
            }
        }

        /// <summary> Top-level windows of another X client (a started copy), as a window manager handles them. </summary>
        static class X
        {
            const string L = "libX11.so.6";
            [DllImport(L)] static extern IntPtr XOpenDisplay(IntPtr name);
            [DllImport(L)] static extern int XCloseDisplay(IntPtr d);
            [DllImport(L)] static extern IntPtr XDefaultRootWindow(IntPtr d);
            [DllImport(L)] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int n);
            [DllImport(L)] static extern int XFree(IntPtr p);
            [DllImport(L)] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
            [DllImport(L)] static extern int XGetWindowProperty(IntPtr d, IntPtr w, IntPtr prop, IntPtr offset, IntPtr length, bool delete, IntPtr type, out IntPtr actualType, out int format, out IntPtr n, out IntPtr after, out IntPtr data);
            [DllImport(L)] static extern int XSendEvent(IntPtr d, IntPtr w, bool propagate, IntPtr mask, byte[] ev);
            [DllImport(L)] static extern int XFlush(IntPtr d);
            [DllImport(L)] static extern IntPtr XStringToKeysym(string s);
            [DllImport(L)] static extern byte XKeysymToKeycode(IntPtr d, IntPtr keysym);
            /// <summary>
            /// Clearing the low 21 bits of a window id leaves its X client's base, so Find can skip
            /// windows of this process and look only at the copy's.
            /// </summary>
            static readonly long own = Ui.Do(() => (long)Ui.Main.Handle) & ~0x1FFFFFL;   // X client resource base

            /// <summary>
            /// Each call opens its own connection to the default display and always closes it.
            /// </summary>
            static T With<T>(Func<IntPtr, T> f) { IntPtr d = XOpenDisplay(IntPtr.Zero); try { return f(d); } finally { XCloseDisplay(d); } }

            /// <summary>
            /// Polls the root window's direct children for a window of another client whose
            /// _NET_WM_NAME satisfies title; it returns IntPtr.Zero when none appears within
            /// seconds.
            /// </summary>
            public static IntPtr Find(Func<string, bool> title, int seconds = 20)
            {
                IntPtr found = IntPtr.Zero;
                Wait(() => (found = With(d =>
                {
                    IntPtr r, p, c; int n;
                    XQueryTree(d, XDefaultRootWindow(d), out r, out p, out c, out n);
                    // The children array from XQueryTree is copied out and then freed with XFree.
                    var ws = new IntPtr[n]; if (n > 0) { Marshal.Copy(c, ws, 0, n); XFree(c); }
                    return ws.Where(w => ((long)w & ~0x1FFFFFL) != own).FirstOrDefault(w => title(Name(d, w)));
                })) != IntPtr.Zero, seconds);
                return found;
            }

            static string Name(IntPtr d, IntPtr w)
            {
                IntPtr t, n, after, data; int f;
                // Reads up to 1024 items of _NET_WM_NAME of any type; on failure or a missing
                // property it returns "", which no title check matches.
                if (XGetWindowProperty(d, w, XInternAtom(d, "_NET_WM_NAME", false), IntPtr.Zero, (IntPtr)1024, false, IntPtr.Zero, out t, out f, out n, out after, out data) != 0 || data == IntPtr.Zero) return "";
                // n is the number of items, one byte each for this UTF-8 string, so it is the byte
                // count.
                var b = new byte[(int)n]; Marshal.Copy(data, b, 0, b.Length); XFree(data);
                return Encoding.UTF8.GetString(b);
            }

            static void Send(IntPtr d, IntPtr w, long mask, params object[] at)   // offset, value pairs into an XEvent
            {
                // 192 bytes is the size of an XEvent on 64-bit. Each pair writes its value at a
                // byte offset: a long takes 8 bytes, any other value is cast to int and takes 4.
                var ev = new byte[192];
                for (int i = 0; i < at.Length; i += 2)
                    (at[i + 1] is long ? BitConverter.GetBytes((long)at[i + 1]) : BitConverter.GetBytes((int)at[i + 1])).CopyTo(ev, (int)at[i]);
                // Flushing sends the event at once instead of leaving it in the client's buffer.
                XSendEvent(d, w, true, (IntPtr)mask, ev); XFlush(d);
            }

            /// <summary>
            /// Sends a ClientMessage (type 33): window at 32, WM_PROTOCOLS at 40, format 32 at 48,
            /// WM_DELETE_WINDOW in the first data item at 56. This is the close request a window
            /// manager sends for the title bar's close button; with mask 0 it goes to the window's
            /// owner.
            /// </summary>
            public static void Close(IntPtr w) { With(d => { Send(d, w, 0, 0, 33, 32, (long)w, 40, (long)XInternAtom(d, "WM_PROTOCOLS", false), 48, 32, 56, (long)XInternAtom(d, "WM_DELETE_WINDOW", false)); return 0; }); }

            public static void Keys(IntPtr w, params string[] keys)
            {
                // For each key it sends a KeyPress (2) and then a KeyRelease (3), with the root at
                // 40, the keycode at 84 and same_screen at 88; mask 3 is KeyPressMask and
                // KeyReleaseMask.
                With(d => { foreach (string k in keys) foreach (int type in new[] { 2, 3 }) Send(d, w, 3, 0, type, 32, (long)w, 40, (long)XDefaultRootWindow(d), 84, (int)XKeysymToKeycode(d, XStringToKeysym(k)), 88, 1); return 0; });
            }
        }

        /// <summary> A copy of the program in its own folder (own settings, single instance) and temp folder. </summary>
        sealed class Copy : IDisposable
        {
            /// <summary>
            /// Every Copy gets new install and temp folders, which Dispose deletes.
            /// </summary>
            public readonly string Dir = Tmp("install"), TempDir = Tmp("temp");
            public readonly config Config;
            public Copy()
            {
                string from = AppDomain.CurrentDomain.BaseDirectory;
                // Copies the test output's files except xunit and test assemblies, then the
                // template folder.
                foreach (string f in Directory.GetFiles(from).Where(f => !Path.GetFileName(f).StartsWith("xunit") && !Path.GetFileName(f).Contains(".Tests"))) File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
                Directory.CreateDirectory(Path.Combine(Dir, "template"));
                foreach (string f in Directory.GetFiles(Path.Combine(from, "template"))) File.Copy(f, Path.Combine(Dir, "template", Path.GetFileName(f)));
                // The config is bound to the copy's own exe.config, so changes there leave the
                // running program's settings untouched.
                Config = new config(Path.Combine(Dir, "coolMPlayer.exe.config"));
            }
            public Process Start(bool tips, params string[] args)
            {
                // Each argument is quoted, so paths with spaces stay one argument.
                var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "coolMPlayer.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
                // TMPDIR moves the copy's temp files into TempDir, where the tests read its
                // settings store.
                psi.EnvironmentVariables["TMPDIR"] = TempDir;
                var p = Process.Start(psi);
                // When tips is true, the tips box is closed, which answers it as no.
                if (tips) X.Close(X.Find(t => t == "欢迎使用233网校播放器，本版更新日志："));   // the tips of the first starts: "no"
                return p;
            }
            public void Dispose() { Directory.Delete(Dir, true); Directory.Delete(TempDir, true); }
        }

        /// <summary> The mpv processes a process started. </summary>
        static string[] PlayersOf(Process p)
        {
            // Finds mpv processes whose /proc status names p as parent. Their command lines have
            // NUL separators replaced by spaces, so a check such as "--volume=67 " works;
            // processes that vanish in between yield "" and are dropped.
            return Process.GetProcessesByName("mpv").Select(m => m.Id).Where(id =>
            {
                try { return File.ReadAllLines("/proc/" + id + "/status").Any(l => l == "PPid:\t" + p.Id); } catch { return false; }
            }).Select(id => { try { return File.ReadAllText("/proc/" + id + "/cmdline").Replace('\0', ' '); } catch { return ""; } }).Where(c => c != "").ToArray();
        }

        [Fact]
        public void ClosingAsksThenSavesTheVolumeEndsThePlayerAndTheNextStartUsesIt()
        {
            using (var copy = new Copy())
            {
                // With no saved Volume and no auto login, the first start plays at 67, as the wait
                // below shows.
                copy.Config.appSettingsDelete("Volume");
                copy.Config.appSettingsDelete("autoLogin");
                Process p = copy.Start(true, Ui.Clip);
                try
                {
                    Assert.True(Wait(() => PlayersOf(p).Any(c => c.Contains("--volume=67 "))));
                    IntPtr main = X.Find(t => t == "clip");
                    X.Close(main);   // the player shown: back to the browser pane, not closed
                    // No confirmation box appears within 2 s after that first close.
                    Assert.Equal(IntPtr.Zero, X.Find(t => t == "请注意…", 2));
                    X.Close(main);
                    X.Close(X.Find(t => t == "请注意…"));   // "no"
                    Thread.Sleep(1000);
                    // Answered no: the program keeps running and its player still plays.
                    Assert.False(p.HasExited);
                    Assert.NotEmpty(PlayersOf(p));
                    X.Close(main);
                    X.Keys(X.Find(t => t == "请注意…"), "Tab", "space");   // "yes"
                    Assert.True(p.WaitForExit(15000));
                    Assert.Empty(PlayersOf(p));
                    // Closing saved the volume that was playing.
                    Assert.Equal("67", copy.Config.appSettings("Volume"));
                    copy.Config.appSettingsAddOrUpdate("Volume", "35");   // as a closing with the volume at 35 leaves it
                    p = copy.Start(true);   // nothing played: closing keeps the saved volume
                    X.Close(X.Find(t => t == "233网校播放器"));
                    X.Keys(X.Find(t => t == "请注意…"), "Tab", "space");
                    Assert.True(p.WaitForExit(15000));
                    Assert.Equal("35", copy.Config.appSettings("Volume"));
                    p = copy.Start(true, Ui.Clip);
                    // The third start plays at the saved 35.
                    Assert.True(Wait(() => PlayersOf(p).Any(c => c.Contains("--volume=35 "))));
                }
                finally { if (!p.HasExited) p.Kill(); p.WaitForExit(); }
            }
        }

        [Fact]
        public void BlacklistSetByTheServerStopsPlaybackWithItsMessage()
        {
            // A SetRap command that matches every user, machine and version and sets isBlacklist
            // to true.
            string cmd = "{\"u\":\"*\",\"hdcode\":\"*\",\"v\":\"*\",\"act\":\";SetRap;\",\"K\":\"isBlacklist\",\"V\":\"true\"}";
            using (var server = new OwnServer("{\"commands\":{\"wa1\":" + cmd + "}}", false))
            using (var copy = new Copy())
            {
                // Only the copy talks to this server; the running program's ServerUrl is
                // unchanged.
                copy.Config.appSettingsAddOrUpdate("ServerUrl", server.Url);
                new RaptorDB.RaptorDBString(Path.Combine(copy.TempDir, "233wx", "bfqCfg2"), true).Set(valConst.assemblyDateTimeStr + "_提示启动信息的次数", 10);   // tips answered "yes" before
                Process p = copy.Start(false, Ui.Clip);
                try
                {
                    // The blacklist message box appears, and no mpv has been started.
                    IntPtr box = X.Find(t => t == "233网校播放器 [客服热线：4000-000-000]");
                    Assert.NotEqual(IntPtr.Zero, box);
                    Assert.Empty(PlayersOf(p));
                    X.Close(box);
                    Assert.True(p.WaitForExit(15000));
                    Assert.Empty(PlayersOf(p));
                    // The flag was stored in the copy's settings file.
                    Assert.Contains("[\"isBlacklist\",\"true\"]", File.ReadAllText(Path.Combine(copy.TempDir, "233wx", "bfqCfg2")));
                }
                finally { if (!p.HasExited) p.Kill(); p.WaitForExit(); }
            }
        }

        [Fact]
        public void StartTipsShowAtMostFiveTimesYesStopsThemAndAuthorPartsStayHidden()
        {
            Assert.False(Ui.Do(() => Ui.Get<Control>(Ui.Main, "themeEdit1").Visible || Ui.Get<ToolStripItem>(Ui.Main, "打开URLToolStripMenuItem").Visible));
            // doTips is private and static, so it is called through reflection.
            var doTips = typeof(frmMain).GetMethod("doTips", BindingFlags.NonPublic | BindingFlags.Static);
            // The count is stored per build string, held in day.
            var k = VideoPlayerHelper.enumRap.提示启动信息的次数; string day = valConst.assemblyDateTimeStr;
            int before = VideoPlayerHelper.dbGet(k, 0, day);
            // Runs doTips on the UI thread and answers its box; Ui.Answer returns null when no box
            // comes within 2 s.
            Func<DialogResult, string> start = answer => { Post(() => doTips.Invoke(null, null)); return Ui.Answer(answer, 2, "欢迎使用233网校播放器，本版更新日志："); };
            try
            {
                // From 4, No shows the box and raises the count to 5, after which the box no
                // longer shows.
                VideoPlayerHelper.dbSet(k, 4, day);
                Assert.Contains("下次启动不再提示该消息？", start(DialogResult.No));
                Assert.True(Ui.WaitFor(() => VideoPlayerHelper.dbGet(k, 0, day) == 5));
                Assert.Null(start(DialogResult.No));
                // From 0, Yes shows the box and sets the count to 10, which also stops it.
                VideoPlayerHelper.dbSet(k, 0, day);
                Assert.NotNull(start(DialogResult.Yes));
                Assert.True(Ui.WaitFor(() => VideoPlayerHelper.dbGet(k, 0, day) == 10));
                Assert.Null(start(DialogResult.No));
            }
            finally { VideoPlayerHelper.dbSet(k, before, day); }
        }
    }
}
