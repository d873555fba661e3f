using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Skins.Forms;
using coolMPlayer;

namespace coolMPlayer.Tests
{
    /// <summary> The program as a user runs it: one frmMain, created and run as Program.Main does, on its own UI thread. </summary>
    public static class Ui
    {
        public static readonly frmMain Main;
        /// <summary>
        /// The clip four folders above the test output.
        /// </summary>
        public static readonly string Clip = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../data/clip.mp4"));

        static Ui()
        {
            frmMain main = null;
            string node = null, page = null;
            var ready = new ManualResetEvent(false);
            var t = new Thread(() =>
            {
                main = new frmMain(0);
                main.Shown += (s, e) =>
                {
                    if (node != null) return;   // (Mono raises Shown again when the window is shown again)
                    node = ((TreeView)main.Controls.Find("tvNav", true)[0]).Nodes[0].Text;
                    page = ((ExtendedWebBrowser2.ExtendedWebBrowser)main.Controls.Find("browser", true)[0]).DocumentText;
                    ready.Set();
                };
                new VideoPlayerHelper.SingleInstanceApplicationWrapper(main).Run(new string[0]);
            });
            // WinForms UI threads must be STA for OLE drag and drop and the web browser.
            t.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the test process alive.
            t.IsBackground = true;
            t.Start();
            // Up to 60 s, a look every 200 ms; Answer with 0 seconds looks for the box just once.
            for (var end = DateTime.Now.AddSeconds(60); !ready.WaitOne(200) && DateTime.Now < end; )
                Answer(DialogResult.Yes, 0, "欢迎使用233网校播放器，本版更新日志：");   // the tips dialog of the first starts: "don't show it again"
            // when the tests end: close the program its own way (player, downloads, message loop) before the runtime unloads its thread
            AppDomain.CurrentDomain.DomainUnload += (s, e) => { main.BeginInvoke(new Action(() => main.Close())); t.Join(15000); };
            // If Shown never came, StartNode and StartPage stay null.
            StartNode = node;
            StartPage = page;
            Main = main;
        }

        /// <summary> What the window showed once it had started: the first tree node and the browser page. </summary>
        public static string StartNode, StartPage;

        /// <summary>
        /// Invoke runs f on the UI thread and waits; an exception thrown there reaches the caller.
        /// </summary>
        public static T Do<T>(Func<T> f) { return (T)Main.Invoke(f); }
        public static void Do(Action a) { Main.Invoke(a); }

        /// <summary> Waits until the condition, read on the UI thread, holds. </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            // Polls every 100 ms and returns false instead of throwing, so the assert that called
            // it fails with its own message.
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
                if (Do(condition)) return true;
            return false;
        }

        /// <summary> Waits for a MessageBoxEx (with that caption, if given), presses the button of the answer, returns "caption|message". </summary>
        public static string Answer(DialogResult answer, int seconds = 20, string caption = null)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(100))
            {
                var box = Application.OpenForms.OfType<MessageBoxEx>().FirstOrDefault(b => caption == null || b.Text == caption);
                if (box == null) { if (DateTime.Now > end) break; continue; }
                string text = null;
                box.Invoke(new Action(() =>
                {
                    text = box.Text + "|" + string.Join("|", box.Controls.OfType<Control>().Where(c => !(c is Button)).Select(c => c.Text));
                    var button = box.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == answer);
                    // With no button for that answer, the box is closed with the answer set as its
                    // result.
                    if (button != null) button.PerformClick(); else { box.DialogResult = answer; box.Close(); }
                }));
                return text;
            }
            return null;
        }

        /// <summary> A private member of a form, as the designer named it. </summary>
        public static T Get<T>(object o, string name)
        {
            // GetField on the runtime type with NonPublic finds the designer's private fields.
            var f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)f.GetValue(o);
        }

        /// <summary> Calls an event handler of the form as the click or key that the designer joined to it does. </summary>
        public static object Call(object o, string method, params object[] args)
        {
            var m = o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // The handler runs on the UI thread; an exception in it comes back wrapped in
            // TargetInvocationException.
            return Do(() => m.Invoke(o, args));
        }

        public static void Click(string menuItem) { Do(() => Get<ToolStripItem>(Main, menuItem).PerformClick()); }
    }
}
