/*
 * Tests sign-in through frmMain's 登录 menu and frmLogin, checking Info.LoginToken, menu texts and
 * the top nodes of the class tree. Every test body runs inside Run, which snapshots five config
 * keys and the free node's text and restores them afterwards. Run also signs out if the test left
 * a user signed in, so the tests do not depend on their order. SignIn chains ClickLogin,
 * LoginForm, Submit and WaitLoaded. Dialogs are reached by posting clicks with BeginInvoke and
 * answering the boxes with Ui.Answer, and ServerGet reads the server's record back.
 */
using System;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace coolMPlayer.Tests
{
    /// <summary> Sign-in through frmLogin and frmMain's login code (登录/注销, auto login, offline login, forced logout). </summary>
    public class LoginTests
    {
        /// <summary>
        /// Title of the tips box that appears after the class tree first loads; WaitLoaded answers
        /// it.
        /// </summary>
        const string Tips = "欢迎使用233网校播放器，本版更新日志：";
        /// <summary>
        /// The settings that sign-in, the remember box, offline mode and the tests can change.
        /// </summary>
        static readonly string[] Keys = { "u", "p", "autoLogin", "ServerUrl", "IsNetworkOff" };

        static ToolStripMenuItem Menu { get { return Ui.Get<ToolStripMenuItem>(Ui.Main, "登录ToolStripMenuItem"); } }
        static TreeView Tree { get { return Ui.Get<TreeView>(Ui.Main, "tvNav"); } }
        static string[] TopNodes() { return Ui.Do(() => Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()); }

        /// <summary> Runs the test, then signs out and puts back the settings it changed and the first node's text
        /// (a logout leaves it "免费体验：无", where a start shows "请先登录…"). </summary>
        static void Run(Action test)
        {
            // A key that was absent reads as null here, and in finally it is deleted rather than
            // written back with a value.
            var saved = Keys.ToDictionary(k => k, k => config.currentConfig.appSettings(k, null, false, enumEnType.None, true));
            string node = Ui.Do(() => frmMain.tn233FreeClass.Text);
            try { test(); }
            finally
            {
                foreach (var k in Keys)
                    if (saved[k] == null) config.currentConfig.appSettingsDelete(k); else config.currentConfig.appSettingsAddOrUpdate(k, saved[k]);
                // A menu text of "注销" means a user is still signed in.
                if (Ui.Do(() => Menu.Text) == "注销") SignOut();
                Ui.Do(() => frmMain.tn233FreeClass.Text = node);
            }
        }

        /// <summary> 登录 in the menu; the dialogs it opens are modal, so the click is posted. </summary>
        static void ClickLogin() { Ui.Main.BeginInvoke(new Action(() => Menu.PerformClick())); }

        static frmLogin LoginForm()
        {
            frmLogin f = null;
            // Only a visible frmLogin counts, so a hidden instance left from earlier is ignored.
            Assert.True(SpinWait(() => (f = Application.OpenForms.OfType<frmLogin>().FirstOrDefault(x => x.Visible)) != null));
            return f;
        }

        static bool SpinWait(Func<bool> condition)
        {
            // Calls condition on the calling thread every 100 ms for up to 20 s and returns false
            // on timeout.
            for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; System.Threading.Thread.Sleep(100))
                if (condition()) return true;
            return false;
        }

        /// <summary> Fills the login dialog and presses its 登录 button. </summary>
        static void Submit(frmLogin f, string uid, string pwd, bool remember = false)
        {
            // The fields are set synchronously with Invoke, so the posted click below already sees
            // them; the click is posted because it may open a modal box.
            f.Invoke(new Action(() =>
            {
                Ui.Get<TextBox>(f, "txtUid").Text = uid;
                Ui.Get<TextBox>(f, "txtPwd").Text = pwd;
                Ui.Get<CheckBox>(f, "autoLogin").Checked = remember;
            }));
            f.BeginInvoke(new Action(() => Ui.Get<Button>(f, "btnLogin").PerformClick()));
        }

        /// <summary> Waits until signed in and the class tree is loaded (answers the tips box shown after the first loads). </summary>
        static void WaitLoaded()
        {
            // Signed in means the menu shows 注销, the free node's text starts with 免费体验 again, and
            // the tree worker is idle.
            Assert.True(Ui.WaitFor(() => Menu.Text == "注销" && frmMain.tn233FreeClass.Text.StartsWith("免费体验")
                && !Ui.Get<System.ComponentModel.BackgroundWorker>(Ui.Main, "bwTv").IsBusy));
            // With a wait of 0 the tips box is answered only if it is already open, so sign-ins
            // that do not show it pass straight through.
            Ui.Answer(DialogResult.No, 0, Tips);
            Assert.True(Ui.WaitFor(() => !Ui.Get<System.ComponentModel.BackgroundWorker>(Ui.Main, "bwBrowser").IsBusy));
        }

        static void SignIn(string uid, string pwd, bool remember = false)
        {
            ClickLogin();
            Submit(LoginForm(), uid, pwd, remember);
            WaitLoaded();
        }

        static void SignOut()
        {
            ClickLogin();
            // OK confirms the logout; the wait below passes when the menu reads 登录 again.
            Assert.Contains("确定要注销登录？", Ui.Answer(DialogResult.OK, 10, "请确认"));
            Assert.True(Ui.WaitFor(() => Menu.Text == "登录"));
        }

        static void AssertSignedIn(string user)
        {
            // The login token is the MD5 of the user name.
            Assert.Equal(Encrypt.EnMD5(user), Info.LoginToken);
            Assert.Equal("注销", Ui.Do(() => Menu.Text));
            Assert.Equal("您好," + user, Ui.Do(() => Ui.Get<ToolStripMenuItem>(Ui.Main, "会员中心ToolStripMenuItem").Text));
        }

        /// <summary>
        /// UTF-8 decoding keeps the Chinese text in the server's JSON intact.
        /// </summary>
        static string ServerGet(string act) { using (var wc = new WebClient { Encoding = System.Text.Encoding.UTF8 }) return wc.DownloadString(cStatic.GetServerUrl(act)); }

        [Fact]
        public void LoginShowsGreetingAndTheUsersClasses()
        {
            Run(() =>
            {
                SignIn("zhangsan", "123456");
                AssertSignedIn("zhangsan");
                Assert.False(Ui.Do(() => Ui.Get<ToolStripMenuItem>(Ui.Main, "注册ToolStripMenuItem").Available));
                // Expired classes are listed with their expiry in the node text.
                Assert.Contains("2013年会计基础精讲班,2013年12月31日已过期", TopNodes());
                var big = Ui.Do(() => Tree.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("2014年会计从业资格全科套餐")));
                // Sorted, because the order of the package's child nodes is not part of the check.
                Assert.Equal(new[] { "2014年会计基础精讲班,2014年12月31日已过期", "2014年财经法规精讲班,2014年12月31日已过期" },
                    Ui.Do(() => big.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t).ToArray()));
            });
        }

        [Fact]
        public void LogoutAsksThenUndoesTheLogin()
        {
            Run(() =>
            {
                SignIn("lisi", "654321");
                ClickLogin();
                // Cancel leaves the login in place, which the next assertion checks.
                Ui.Answer(DialogResult.Cancel, 10, "请确认");
                AssertSignedIn("lisi");

                SignOut();
                Assert.Null(Info.LoginToken);
                Assert.False(Ui.Do(() => Ui.Get<ToolStripMenuItem>(Ui.Main, "会员中心ToolStripMenuItem").Available));
                Assert.True(Ui.Do(() => Ui.Get<ToolStripMenuItem>(Ui.Main, "注册ToolStripMenuItem").Available));
                // After logout, the tree holds only the free node.
                Assert.Equal(new[] { frmMain.tn233FreeClass.Text }, TopNodes());
            });
        }

        [Fact]
        public void RememberedPasswordLogsInByItselfAtStart()
        {
            Run(() =>
            {
                SignIn("lisi", "654321", remember: true);
                // Ticking the remember box persisted autoLogin as true.
                Assert.True(config.currentConfig.appSettings("autoLogin", false));
                SignOut();

                // what frmMain_Load's worker runs at start when autoLogin is set
                Ui.Call(Ui.Main, "login", true, true);
                WaitLoaded();
                AssertSignedIn("lisi");
                Assert.Contains("2014年证券交易精讲班,2014年10月31日已过期", TopNodes());
            });
        }

        [Fact]
        public void OfflineModeLogsInWithTheClassesOfTheLastOnlineLogin()
        {
            Run(() =>
            {
                SignIn("lisi", "654321");
                SignOut();
                try
                {
                    Ui.Click("离线模式ToolStripMenuItem");
                    // Clicking the menu item turns offline mode on; finally clicks it again only
                    // if it is still on.
                    Assert.True(cStatic.IsNetworkOff);
                    ClickLogin();
                    // In offline mode the login first offers an offline login, which Yes accepts.
                    Assert.Contains("是否尝试离线登录？", Ui.Answer(DialogResult.Yes, 10, "您当前无法访问服务器…"));
                    Submit(LoginForm(), "lisi", "654321");
                    WaitLoaded();
                    AssertSignedIn("lisi");
                    // These classes come from what the earlier online sign-in left behind, since
                    // the server is not asked.
                    Assert.Contains("2014年证券市场基础知识精讲班,2014年10月31日已过期", TopNodes());
                }
                finally { if (cStatic.IsNetworkOff) Ui.Click("离线模式ToolStripMenuItem"); }
            });
        }

        [Fact]
        public void ServerDownWithoutCacheLogsInWithoutClasses()
        {
            Run(() =>
            {
                // Deletes this user's cached class list, so the failed server leaves nothing to
                // show.
                File.Delete(cStatic.GetTempFileName("vip班_" + Encrypt.EnMD5("zhangsan"), '0', VideoPlayerHelper.const缓存后缀, false, true, true));
                // Binding to port 0 picks a free port; stopping the listener leaves nothing there,
                // so requests to that URL fail.
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                config.currentConfig.appSettingsAddOrUpdate("ServerUrl", "http://127.0.0.1:" + port + "/bfq.ashx");

                ClickLogin();
                // Yes goes on to the login form despite the unreachable server.
                Assert.NotNull(Ui.Answer(DialogResult.Yes, 10, "您当前无法访问服务器…"));
                Submit(LoginForm(), "zhangsan", "123456");
                // The error box may take up to 20 s, since the failed request has to time out or
                // be refused first.
                Assert.NotNull(Ui.Answer(DialogResult.OK, 20, "服务器数据异常："));
                WaitLoaded();
                AssertSignedIn("zhangsan");
                // Signed in without classes: only the free node is listed.
                Assert.Equal(new[] { frmMain.tn233FreeClass.Text }, TopNodes());
            });
        }

        [Fact]
        public void LoginFormRejectsEmptyNameWrongPasswordAndTheAuthorsPassword()
        {
            Run(() =>
            {
                ClickLogin();
                var f = LoginForm();
                try
                {
                    // A whitespace-only name is rejected, and the focus then returns to txtUid.
                    Submit(f, "  ", "123456");
                    Assert.Equal("提示|请指定有效的用户名！", Ui.Answer(DialogResult.OK, 5, "提示"));
                    // ActiveControl is read on the form's thread through Invoke, since the wait
                    // runs on the test thread.
                    Assert.True(SpinWait(() => (bool)f.Invoke(new Func<bool>(() => f.ActiveControl == Ui.Get<TextBox>(f, "txtUid")))));

                    foreach (var pwd in new[] { "654321", "selleria" })
                    {
                        // The title is reset each round, so the wait sees the error text of this
                        // attempt and not the last one.
                        f.Invoke(new Action(() => f.Text = "登录"));
                        Submit(f, "zhangsan", pwd);
                        // Passing pwd as the message names which password failed.
                        Assert.True(SpinWait(() => (string)f.Invoke(new Func<string>(() => f.Text)) == "用户名或密码错误！"), pwd);
                        Assert.True(f.Visible);
                        Assert.Null(Info.LoginToken);
                    }
                }
                finally { f.Invoke(new Action(() => Ui.Get<Button>(f, "btnCancel").PerformClick())); }
                // Cancel closes the form without any sign-in.
                Assert.True(Ui.WaitFor(() => !f.Visible && Menu.Text == "登录"));
            });
        }

        [Fact]
        public void TimerLogsOutWhenTheAccountLoggedInOnAnotherMachine()
        {
            // Reads from the server which machine's hardware code last registered a login for this
            // user.
            Func<string> last = () => cStatic.GetValueFromJson(ServerGet("msg&u=" + Encrypt.EnMD5("zhangsan")), "hdcodeLogin");
            Action signIn = () =>
            {
                SignIn("zhangsan", "123456");
                // Waits until this machine's sign-in is recorded on the server.
                Assert.True(SpinWait(() => last() == pcInfo.HardwareCode));   // the regChk that this machine's sign-in posts
                VideoPlayerHelper.current._班级已过期 = VideoPlayerHelper.current._班级来自免费节点 = false;   // no expired class opened
                // Tick 2 with this machine's own code still registered leaves the user signed in.
                Ui.Call(Ui.Main, "cStatic_OnTimer", 2UL, DateTime.Now);
                AssertSignedIn("zhangsan");
            };
            Run(() =>
            {
                signIn();
                // A regChk with another code makes the server's latest login belong to another
                // machine.
                using (var wc = new WebClient())   // what a second machine's program posts after its sign-in
                    wc.UploadValues(cStatic.GetServerUrl("regChk"), new System.Collections.Specialized.NameValueCollection
                        { { "u", Encrypt.EnMD5("zhangsan") }, { "val", Encrypt.EnFast("{\"hdcode\":\"OTHER-PC-1\"}") } });
                Ui.Call(Ui.Main, "cStatic_OnTimer", 1UL, DateTime.Now);
                AssertSignedIn("zhangsan");     // the first tick does nothing
                // Tick 2 now finds the other machine's code, signs out and shows the notice in the
                // browser page.
                Ui.Call(Ui.Main, "cStatic_OnTimer", 2UL, DateTime.Now);
                Assert.Null(Info.LoginToken);
                Assert.Equal("登录", Ui.Do(() => Menu.Text));
                Assert.Contains("账号在另一电脑【机器码:OTHER-PC-1】登录，您被迫下线！",
                    Ui.Do(() => Ui.Get<ExtendedWebBrowser2.ExtendedWebBrowser>(Ui.Main, "browser").DocumentText));
                signIn();   // signed in here again: not logged out again
            });
        }
    }
}
