using System;
using System.Collections;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExtendedWebBrowser2;
using Xunit;

namespace coolMPlayer.Tests
{
    /// <summary> Class tree, video list, list links, browser pane, cache and offline mode (course server stand-in). </summary>
    public class CourseTests : IDisposable
    {
        const string Tips = "欢迎使用233网校播放器，本版更新日志：";
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static frmMain M { get { return Ui.Main; } }
        static ExtendedWebBrowser B { get { return Ui.Get<ExtendedWebBrowser>(M, "browser"); } }
        static TreeView Tree { get { return Ui.Get<TreeView>(M, "tvNav"); } }
        static ComboBox Ver { get { return Ui.Get<ComboBox>(M, "cbxClassVer"); } }
        static string Page { get { return Ui.Do(() => B.DocumentText); } }

        /// <summary> Waits for the condition, answering the tips box that ends each class tree load. </summary>
        static bool Until(Func<bool> condition, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; System.Threading.Thread.Sleep(100))
            {
                Ui.Answer(DialogResult.No, 0, Tips);
                if (Ui.Do(condition)) return true;
            }
            return false;
        }

        static bool Idle() { return new[] { "bwTv", "bwBrowser" }.All(w => !Ui.Get<System.ComponentModel.BackgroundWorker>(M, w).IsBusy); }

        /// <summary> A handler as the designer joined it to a click; Post: later (paths that open a modal box). </summary>
        static void H(string handler) { Ui.Call(M, handler, null, EventArgs.Empty); }
        static void Post(string handler) { M.BeginInvoke(new Action(() => typeof(frmMain).GetMethod(handler, Any).Invoke(M, new object[] { null, EventArgs.Empty }))); }

        /// <summary> Navigates the browser pane to a link of the shown page, as its gL(id, act) does. </summary>
        static void Go(string query, bool wait = true)
        {
            Action a = () => B.Navigate(new Uri(B.Url, query));
            if (wait) Ui.Do(a); else M.BeginInvoke(a);
        }

        /// <summary> Right click on the index page's link with that classid, then 免费体验 of the link menu. </summary>
        static void FreeTrialByLinkMenu(string classId)
        {
            H("btnTo浏览器_Click");
            H("导航到免费视听选择页面ToolStripMenuItem_Click");   // 选择考试
            Assert.True(Until(() => B.Url == VideoPlayerHelper.UriIndex && Idle()));
            Ui.Do(() =>
            {
                var view = (Control)typeof(ExtendedWebBrowser).GetField("view", Any).GetValue(B);
                object piece = ((IEnumerable)view.GetType().GetField("pieces", Any).GetValue(view)).Cast<object>()
                    .First(p => { var l = p.GetType().GetField("Link").GetValue(p) as ExtendedWebBrowser.El; return l != null && l.Get("classid") == classId; });
                var box = (System.Drawing.Rectangle)piece.GetType().GetField("Box").GetValue(piece);
                var at = new System.Drawing.Point(box.X + 2, box.Y + 2);
                view.GetType().GetMethod("OnMouseDown", Any).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0) });
                var menu = Ui.Get<ContextMenuStrip>(M, "menuBrowser");
                menu.Show(B, at);
                Ui.Get<ToolStripItem>(M, "免费体验ToolStripMenuItem").PerformClick();
                menu.Close();
            });
        }

        /// <summary> A number typed in 打开URL (frmURL, shown only on the author's PC). </summary>
        static void FreeTrialByOpenUrl(string number)
        {
            VideoPlayerHelper.current.FreeExamName = null;   // as at start (no exam chosen in the link menu)
            Post("打开URLToolStripMenuItem_Click");
            Assert.True(Until(() => Application.OpenForms.OfType<frmURL>().Any(f => f.Visible)));
            Ui.Do(() =>
            {
                var f = Application.OpenForms.OfType<frmURL>().First();
                Ui.Get<ComboBox>(f, "URL").Text = number;
                Ui.Get<Button>(f, "btnOK").PerformClick();
            });
        }

        static TreeNode Node(string text) { return Ui.Do(() => Tree.Nodes.Cast<TreeNode>().Select(t => VideoPlayerHelper.getNode(t, n => n.Text.StartsWith(text))).FirstOrDefault(n => n != null)); }

        /// <summary> Left click on a class node; waits for its list page (VideoList/{MyClassID}_{tID}[f].zj1). </summary>
        static void OpenClass(string text, string file)
        {
            Ui.Call(M, "tvNav_NodeMouseClick", Tree, new TreeNodeMouseClickEventArgs(Node(text), MouseButtons.Left, 1, 0, 0));
            Assert.True(Until(() => Shows(file)), file);
        }

        static void ShowAccounting(string name = "2014年会计基础精讲班", string file = "1001_11f.zj1")
        {
            FreeTrialByLinkMenu("101");
            Assert.True(Until(() => Idle() && frmMain.tn233FreeClass.Nodes.Count == 2));
            OpenClass(name, file);
        }

        static bool Shows(string file) { return Idle() && B.Url.AbsolutePath.EndsWith("/VideoList/" + file); }

        /// <summary> The action makes the shown list page anew (its file written again). </summary>
        static void Renews(Action action)
        {
            string file = VideoPlayerHelper.current.htmFullPath;
            File.AppendAllText(file, "<!--old-->");
            action();
            Assert.True(Until(() => Shows(Path.GetFileName(file)) && File.Exists(file) && !File.ReadAllText(file).Contains("<!--old-->")));
        }

        static void BackToList()
        {
            H("停止ToolStripMenuItem_Click");
            H("btnTo浏览器_Click");
        }

        /// <summary> Back to the window as it starts (index page, the sign-in node), which other classes' tests expect. </summary>
        public void Dispose()
        {
            Until(Idle);
            H("btnTo浏览器_Click");
            H("导航到免费视听选择页面ToolStripMenuItem_Click");
            Ui.Do(() => { frmMain.tn233FreeClass.Nodes.Clear(); frmMain.tn233FreeClass.Text = "请先登录…"; });
        }

        [Fact]
        public void FreeTrialFromIndexLinkMenuFillsTreeAndSorts()
        {
            FreeTrialByLinkMenu("101");
            Assert.True(Until(() => Idle() && frmMain.tn233FreeClass.Text == "免费体验：会计从业资格"));
            Func<string> order = () => string.Join("|", frmMain.tn233FreeClass.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("2014年会计基础精讲班|2014年财经法规精讲班", Ui.Do(order));
            Ui.Click("班级列表排序ToolStripMenuItem");
            Assert.Equal("2014年财经法规精讲班|2014年会计基础精讲班", Ui.Do(order));
            Ui.Click("班级列表排序ToolStripMenuItem");
            Assert.Equal("2014年会计基础精讲班|2014年财经法规精讲班", Ui.Do(order));
        }

        [Fact]
        public void UnknownClassIdInOpenUrlShowsMessage()
        {
            FreeTrialByOpenUrl("999");
            string box = Ui.Answer(DialogResult.OK, 20, "服务器数据异常：");
            Assert.Contains("404", box);
            Assert.True(Until(() => Idle() && frmMain.tn233FreeClass.Text == "免费体验：无"));
            Assert.Equal(0, Ui.Do(() => frmMain.tn233FreeClass.Nodes.Count));
        }

        [Fact]
        public void ClassListShowsChaptersAndLocksPaidVideosOfFreeTrial()
        {
            ShowAccounting();
            string page = Page;
            Assert.Contains("第一章 总论", page);
            Assert.Contains("第二章 会计要素与会计等式", page);
            Assert.Contains("gL(50101,'bf')", page);
            Assert.Contains("gL(50102,'lx')", page);
            Assert.Contains("gL(50103,'no')", page);
            Assert.Equal(3, page.Split(new[] { "付费视频" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(new long[] { 50101, 50102 }, VideoPlayerHelper.current.banjiIDs);
        }

        [Fact]
        public void VersionComboListsTeacherYearAndReloadsList()
        {
            ShowAccounting();
            Assert.Equal(new[] { "王老师 2014版", "李老师 2013版" }, Ui.Do(() => Ver.Items.Cast<string>().ToArray()));
            Ui.Do(() => Ver.SelectedIndex = 1);
            Assert.True(Until(() => Shows("1002_12f.zj1")));
            Assert.Contains("会计概述", Page);
            Assert.DoesNotContain("总论", Page);
        }

        [Fact]
        public void MultiVersionClassListsOnlyTheChosenTeachersVideos()
        {
            ShowAccounting("2014年财经法规精讲班", "1003_13f.zj1");
            Assert.Equal(new[] { "赵老师 2014版", "刘老师 2014版" }, Ui.Do(() => Ver.Items.Cast<string>().ToArray()));
            Assert.Contains("会计工作管理体制", Page);
            Assert.DoesNotContain("票据结算方式", Page);
            Ui.Do(() => Ver.SelectedIndex = 1);
            Assert.True(Until(() => Shows("1003_14f.zj1")));
            Assert.Contains("票据结算方式", Page);
            Assert.DoesNotContain("会计工作管理体制", Page);
        }

        [Fact]
        public void ClassStillRecordedShowsItsOldClassFromOpenUrlNumber()
        {
            FreeTrialByOpenUrl("102");
            Assert.True(Until(() => Idle() && frmMain.tn233FreeClass.Text == "免费体验：无" && frmMain.tn233FreeClass.Nodes.Count == 2));
            OpenClass("2014年证券交易精讲班", "3002_15f.zj1");
            Assert.Contains("[3讲，暂为2013版]", Page);
            Assert.Contains("证券交易概述", Page);
        }

        [Fact]
        public void ListLinksPlayNotifyAndRefresh()
        {
            ShowAccounting();
            Go("?i=50101&a=bf");
            Assert.True(Until(() => Info.Url != null && Info.Url.Contains("/f4v/50101/liuchang.mp4")));
            Assert.True(Ui.Do(() => Shows("1001_11f.zj1")));   // the link was handled, not followed
            Go("?i=50103&a=no", false);
            Assert.Contains("该讲需付费", Ui.Answer(DialogResult.OK, 10, "提示"));
            Assert.Equal(50101L, VideoPlayerHelper.current.shipin.ID);   // the paid video never becomes the current one (上次观看, 下载)
            Go("?i=50101&a=sj", false);
            Assert.Contains("该功能即将开放", Ui.Answer(DialogResult.OK, 10, "敬请期待…"));
            Renews(() => Go("?i=1256&a=sx"));
            BackToList();
        }

        [Fact]
        public void NextAndPreviousMoveAlongTheClassesPlayableVideos()
        {
            ShowAccounting();
            Go("?i=50101&a=bf");
            Assert.True(Until(() => Info.Url != null && Info.Url.Contains("/f4v/50101/")));
            H("btn下一讲_Click");
            Assert.True(Until(() => VideoPlayerHelper.current.shipin.ID == 50102 && Info.Url.Contains("/f4v/50102/")));
            Post("btn下一讲_Click");   // 50103 is paid: not in the class's playable ids
            Assert.Contains("亲，已经没有了！", Ui.Answer(DialogResult.OK, 10, "提示"));
            H("btn上一讲_Click");
            Assert.True(Until(() => VideoPlayerHelper.current.shipin.ID == 50101 && Info.Url.Contains("/f4v/50101/")));
            BackToList();
        }

        [Fact]
        public void BackForwardAndChooseExamMoveTheBrowserPane()
        {
            ShowAccounting();
            Uri list = Ui.Do(() => B.Url);
            H("btn后退_Click");
            Assert.NotEqual(list, Ui.Do(() => B.Url));
            Assert.True(Ui.Do(() => B.CanGoForward && Ui.Get<Control>(M, "btn前进").Enabled));
            H("btn前进_Click");
            Assert.Equal(list, Ui.Do(() => B.Url));
            H("导航到免费视听选择页面ToolStripMenuItem_Click");
            Assert.Equal(VideoPlayerHelper.UriIndex, Ui.Do(() => B.Url));
        }

        [Fact]
        public void NodeMenuRefreshesNodeAndClassAndShowsDebugData()
        {
            ShowAccounting();
            Renews(() => Ui.Click("刷新本节点ToolStripMenuItem"));
            Renews(() => Ui.Click("刷新当前班级ToolStripMenuItem"));
            Post("查看本节点mRowToolStripMenuItem_Click");
            string box = Ui.Answer(DialogResult.OK, 10);
            Assert.StartsWith(Ui.Do(() => Tree.SelectedNode.FullPath) + "|", box);
            Assert.Contains("\"MyClassID\":1001", box);
        }

        [Fact]
        public void CleanedCacheIsRefilledAndOfflineModeReadsIt()
        {
            ShowAccounting();
            Post("清理缓存ToolStripMenuItem_Click");
            Assert.NotNull(Ui.Answer(DialogResult.Yes, 10, "请慎重操作！"));
            Assert.Contains("缓存已清理！", Ui.Answer(DialogResult.OK, 10, "提示"));
            Assert.Empty(Directory.GetFiles(cStatic.TempFolder, "*.zj1"));
            Assert.False(Directory.Exists(Path.Combine(cStatic.BaseFolder, "VideoList")));
            ShowAccounting();
            Assert.True(File.Exists(Path.Combine(cStatic.TempFolder, "vl_1001_11.zj1")));
            try
            {
                Ui.Click("离线模式ToolStripMenuItem");
                Assert.False(cStatic.IsOnline);
                Renews(() => Ui.Click("刷新当前班级ToolStripMenuItem"));   // made again, from the cached answers
                Assert.Contains("第一章 总论", Page);
                Ui.Call(M, "tvNav_NodeMouseClick", Tree, new TreeNodeMouseClickEventArgs(Node("2014年财经法规精讲班"), MouseButtons.Left, 1, 0, 0));
                Assert.Contains("离线模式", Ui.Answer(DialogResult.OK, 20, "连接服务器异常："));   // never cached
                Assert.True(Until(Idle));
            }
            finally
            {
                if (cStatic.IsNetworkOff) Ui.Click("离线模式ToolStripMenuItem");
            }
            Assert.True(cStatic.IsOnline);
        }

        [Fact]
        public void UsersExpiredClassesLockPaidVideosAndLastNodeIsRestored()
        {
            string u = config.u, p = config.p;
            Assert.True(VideoPlayerHelper.Login("zhangsan", "123456"));   // setup: a user's classes
            string last = "2014年会计从业资格全科套餐,2014年12月31日已过期\\2014年财经法规精讲班,2014年12月31日已过期";
            VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.tvNavLastFullPath, last);
            try
            {
                Ui.Call(M, "login", true, false);
                Assert.True(Until(() => Shows("1003_13f.zj1") && Tree.SelectedNode != null && Tree.SelectedNode.FullPath == last));
                Assert.Equal(2, Ui.Do(() => Tree.SelectedNode.Parent.Nodes.Count));
                Assert.NotNull(Node("2013年会计基础精讲班,2013年12月31日已过期"));
                Assert.Contains("gL(50302,'no')", Page);
                Assert.Contains("付费视频", Page);
            }
            finally
            {
                if (Info.isLogined) Ui.Call(M, "login", false, false);
                config.u = u;
                config.p = p;
            }
        }
    }
}
