/*
 * Drives the running main window through the Ui helpers to test how free-class videos are
 * downloaded and how the encrypted .dalsatec files are saved, recognised, played, deleted and
 * refused. Each test opens the free class 1001 with OpenFreeClass. It then acts by navigating the
 * list page to ?i=id&a=act links or by calling handlers, and answers the message boxes with
 * Ui.Answer. Results are checked through Saved and Done, which read the decrypted head of a saved
 * file, and through the page HTML. The constructor and Dispose share state with the application:
 * both pin videoServerIndex and delete the two test videos' files. Dispose also stops playback and
 * returns the browser to the free selection page, so every test starts from the same screen.
 */
using System;
using System.Collections.Generic;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExtendedWebBrowser2;
using MyDownloader.App.UI;
using Xunit;

namespace coolMPlayer.Tests
{
    /// <summary> Downloads (xz, cx, sc, 下载所有, 下载 in the player, 下载器) and the encrypted .dalsatec files. </summary>
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// Free2 is the video whose list link the tests act on; Free1 serves as a file that already
        /// counts as downloaded.
        /// </summary>
        const long Free1 = 50101, Free2 = 50102;       // free videos of class 1001 (free-trial exam 101)
        const string Subject2 = "会计的职能与方法";
        /// <summary>
        /// Read when the test object is built, before the constructor changes it, so Dispose can
        /// put the user's value back.
        /// </summary>
        readonly int serverIndex = VideoPlayerHelper.videoServerIndex;

        public DownloadTests()
        {
            VideoPlayerHelper.videoServerIndex = 1;    // 选项设置 视频服务器 1: no pinging of the 11 video hosts before each download
            // Starting with no files makes Done false for both videos; File.Delete does nothing
            // when the file is missing.
            foreach (long id in new[] { Free1, Free2 }) File.Delete(Saved(id));
        }

        public void Dispose()
        {
            VideoPlayerHelper.videoServerIndex = serverIndex;
            // The stop runs on the UI thread and only while playing or paused, so an idle player
            // is not touched.
            Ui.Do(() => { if (Info.PlayState == PlayStates.Playing || Info.PlayState == PlayStates.Paused) Ui.Get<MPlayer>(Ui.Main, "mpv").Stop(); });
            Ui.Call(Ui.Main, "btnTo浏览器_Click", null, EventArgs.Empty);
            Ui.Call(Ui.Main, "导航到免费视听选择页面ToolStripMenuItem_Click", null, EventArgs.Empty);     // 选择考试
            jEn.EnLast(true);       // the decrypted copy of a played download
            foreach (long id in new[] { Free1, Free2 }) File.Delete(Saved(id));
        }

        static ExtendedWebBrowser Browser { get { return Ui.Get<ExtendedWebBrowser>(Ui.Main, "browser"); } }
        /// <summary>
        /// Saved and the tests index this list by folder number; Saved(id) without a folder uses
        /// the first entry.
        /// </summary>
        static List<string> Folders { get { return cStatic.GetTempFolderList(true, 0, true, "NTFS,FAT32,FAT16,exFAT"); } }
        static string Saved(long id, int folder = 0) { return Folders[folder] + id + ".dalsatec"; }
        /// <summary>
        /// Read on the UI thread; a null DocumentText becomes "", so the Contains checks in the
        /// wait loops never throw.
        /// </summary>
        static string Page { get { return Ui.Do(() => Browser.DocumentText ?? ""); } }

        /// <summary>
        /// Builds the head JSON that Make encrypts into a file. The default subject "旧文件" marks a
        /// file written by the test, which Done does not count as a download by the program.
        /// </summary>
        static string Json(long id, string hdcode, string subject = "旧文件")
        {
            return new VideoPlayerHelper.VideoInfo { ID = id, MyClassID = 1001, Orders = 1, Subject = subject, hdcode = hdcode, Url = "http://127.0.0.1:8233/f4v/50101/liuchang.mp4" }.ToString();
        }

        /// <summary>
        /// Writes Ui.Clip encrypted to file with a head for id. Passing this machine's hardware
        /// code makes it look like a local download; any other code makes it a file from another
        /// computer.
        /// </summary>
        static string Make(string file, long id, string hdcode)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            jEn.Encrypt(Ui.Clip, file, Json(id, hdcode));
            return file;
        }

        /// <summary> The page link gL(id, act) of the class list: navigates to ?i=id&amp;a=act (queued: the handler may show a dialog). </summary>
        static void Link(long id, string act)
        {
            // The relative Uri keeps the current page's path and replaces only the query. For
            // example, Link(50102, "xz") on the list page goes to that page with ?i=50102&a=xz.
            Ui.Main.BeginInvoke(new Action(() => Browser.Navigate(new Uri(Browser.Url, "?i=" + id + "&a=" + act))));
        }

        /// <summary>
        /// Posted like Link, so a modal box that the handler opens does not block the test thread,
        /// which then answers it with Ui.Answer.
        /// </summary>
        static void Later(string handler) { Ui.Main.BeginInvoke(new Action(() => Ui.Call(Ui.Main, handler, null, EventArgs.Empty))); }

        /// <summary> 免费体验 of exam 101 (as the index page's link menu sets it), its class 1001, then 刷新当前班级: the list page made now. </summary>
        static void OpenFreeClass()
        {
            var menu = Ui.Get<ToolStripMenuItem>(Ui.Main, "免费体验ToolStripMenuItem");
            // Tag and FreeExamName are set on the UI thread before PerformClick, because the click
            // handler reads them.
            Ui.Do(() =>
            {
                menu.Tag = "101";
                VideoPlayerHelper.current.FreeExamName = "注册会计师";
                menu.PerformClick();
            });
            var bwTv = Ui.Get<System.ComponentModel.BackgroundWorker>(Ui.Main, "bwTv");
            TreeNode node = null;
            // Waits until the tree worker has finished and node 1001 exists under the free node;
            // the assignment inside the lambda keeps the node that was found.
            Assert.True(Ui.WaitFor(() => !bwTv.IsBusy && (node = frmMain.tn233FreeClass.Nodes.Find("1001", true).FirstOrDefault()) != null));
            // The node is clicked only when it is not already the current class, so a class that
            // is already open is not loaded again.
            if (Ui.Do(() => VideoPlayerHelper.current.ClassNode != node))
            {
                Ui.Call(Ui.Main, "tvNav_NodeMouseClick", Ui.Get<TreeView>(Ui.Main, "tvNav"), new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
                WaitForList();
            }
            // Going to the index page and then 刷新当前班级 rebuilds the list page, so it reflects the
            // files on disk now.
            Ui.Do(() => Browser.Navigate(VideoPlayerHelper.UriIndex));
            Ui.Click("刷新当前班级ToolStripMenuItem");
            WaitForList();
            Assert.True(VideoPlayerHelper.current._仅免费版);
        }

        static void WaitForList()
        {
            var bw = Ui.Get<System.ComponentModel.BackgroundWorker>(Ui.Main, "bwBrowser");
            // The list is ready when the browser worker is idle, the browser shows the current
            // class's local htm file, and that page already holds Free2's link.
            Assert.True(Ui.WaitFor(() => !bw.IsBusy && Browser.Url.IsFile && Browser.Url.LocalPath == VideoPlayerHelper.current.htmFullPath && Page.Contains("gL(" + Free2 + ",")));
        }

        /// <summary> The 下载器 row of a title: 标题, 大小, 进度, 状态. </summary>
        static string[] Row(string title)
        {
            // DownloadList is expected to hold exactly one ListView; Single throws if there are
            // none or several.
            var list = Ui.Get<DownloadList>(Ui.Main, "downloadList1").Controls.OfType<ListView>().Single();
            // LastOrDefault takes the newest row when a title is listed more than once; it returns
            // null when the title has no row.
            return Ui.Do(() => list.Items.Cast<ListViewItem>().Where(r => r.Text == title).Select(r => r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).LastOrDefault());
        }

        static bool Done(long id, int folder = 0)
        {
            string file = Saved(id, folder);
            // A file counts as downloaded only when it exists and its head's Subject is not "旧文件".
            // A file made by Make therefore counts only after the program has rewritten it.
            return File.Exists(file) && cStatic.GetValueFromJson(jEn.DeHeadInfo(file), "Subject", "") != "旧文件";
        }

        [Fact]
        public void XzDownloadsFreeVideoShowsProgressMarksItDownloadedAndPlaysItFromDisk()
        {
            OpenFreeClass();
            Assert.Contains("gL(" + Free2 + ",'xz')", Page);
            Link(Free2, "xz");
            Ui.Call(Ui.Main, "btnTo下载器_Click", null, EventArgs.Empty);
            Assert.True(Ui.WaitFor(() => Ui.Get<DownloadList>(Ui.Main, "downloadList1").Visible));
            // Both the file and the 下载器 row must finish; row column 3 is 状态.
            Assert.True(Ui.WaitFor(() => { var r = Row(Subject2); return Done(Free2) && r != null && r[3] == "已完成"; }));
            Assert.Equal("100%", Row(Subject2)[2]);
            Assert.EndsWith(" KB", Row(Subject2)[1]);

            string file = Saved(Free2);
            string head = jEn.DeHeadInfo(file);
            // The head records the video's id and this machine's hardware code, which ties the
            // file to this computer.
            Assert.Equal(Free2, cStatic.GetValueFromJsonAs<long>(head, "ID"));
            Assert.Equal(pcInfo.HardwareCode, cStatic.GetValueFromJson(head, "hdcode"));

            Ui.Call(Ui.Main, "btnTo浏览器_Click", null, EventArgs.Empty);
            Ui.Click("刷新当前班级ToolStripMenuItem");
            // After a refresh the page marks the title [已下载] and its link switches from 'xz' to
            // 'sc'.
            Assert.True(Ui.WaitFor(() => Page.Contains("[已下载]</font>" + Subject2) && Page.Contains("gL(" + Free2 + ",'sc')")));

            Link(Free2, "bf");     // 播放 takes the download, not the online copy
            // Playing a download decrypts it into the temp folder as id.0001.mp4, for example
            // 50102.0001.mp4; the byte comparison shows it equals the clip.
            string copy = cStatic.TempFolder + Free2 + ".0001.mp4";
            Assert.True(Ui.WaitFor(() => Info.Url == copy && Info.PlayState == PlayStates.Playing));
            Assert.Equal(File.ReadAllBytes(Ui.Clip), File.ReadAllBytes(copy));
        }

        [Fact]
        public void CxAsksBeforeDownloadingAgainAndScDeletesTheDownload()
        {
            OpenFreeClass();
            // A valid local file with the "旧文件" subject: the program treats Free2 as downloaded,
            // while Done stays false until the file is rewritten.
            string file = Make(Saved(Free2), Free2, pcInfo.HardwareCode);

            Link(Free2, "cx");
            Assert.Contains("您已经下过该视频，要重新下载吗？", Ui.Answer(DialogResult.No, 10, "友情提示！"));
            // The pause gives a download time to start after the No answer, so Done being false
            // shows that none started.
            Thread.Sleep(1500);
            Assert.False(Done(Free2));

            Link(Free2, "cx");
            Assert.NotNull(Ui.Answer(DialogResult.Yes, 10, "友情提示！"));
            Assert.True(Ui.WaitFor(() => Done(Free2)));
            // The Yes answer rewrote the same path in place: the file now carries the real
            // subject.
            Assert.Equal(Subject2, cStatic.GetValueFromJson(jEn.DeHeadInfo(file), "Subject"));
            Ui.Click("刷新当前班级ToolStripMenuItem");
            Assert.True(Ui.WaitFor(() => Page.Contains("gL(" + Free2 + ",'sc')")));

            Link(Free2, "sc");
            Assert.Contains("立即删除该离线视频？", Ui.Answer(DialogResult.Yes, 10, "请确认操作！"));
            // The second box asks whether to refresh the class now; Yes makes the page rebuild.
            Assert.NotNull(Ui.Answer(DialogResult.Yes, 10, "已删除！"));    // 是否立即刷新当前班级？
            Assert.False(File.Exists(file));
            Assert.True(Ui.WaitFor(() => Page.Contains("gL(" + Free2 + ",'xz')") && !Page.Contains("[已下载]")));
        }

        [Fact]
        public void DownloadAllIsRefusedForFreeClassesAndSkipsDownloadedVideosOfPurchasedOne()
        {
            OpenFreeClass();
            Later("btn批量下载_Click");
            // The batch button refuses a class from the free node before it asks anything.
            Assert.Contains("请先选择一个您已经购买的班级！", Ui.Answer(DialogResult.OK, 10));

            // Its Subject stays "旧文件" unless the batch rewrites it, so the check after the batch
            // shows the file was skipped.
            string done = Make(Saved(Free1), Free1, pcInfo.HardwareCode);    // downloaded after the page was made
            // The expired flag is saved here and restored in finally, together with the free-node
            // flag.
            bool expired = VideoPlayerHelper.current._班级已过期;
            Ui.Do(() => VideoPlayerHelper.current._班级来自免费节点 = VideoPlayerHelper.current._班级已过期 = false);  // this test's own purchased class
            try
            {
                Later("btn批量下载_Click");
                Assert.Contains("从第1讲起下载本页所有尚未下载的视频？", Ui.Answer(DialogResult.No, 10, "批量下载"));
                Thread.Sleep(1500);
                Assert.False(Done(Free2));

                Later("btn批量下载_Click");
                Assert.NotNull(Ui.Answer(DialogResult.Yes, 10, "批量下载"));
                Assert.True(Ui.WaitFor(() => Done(Free2)));
                Assert.Equal("旧文件", cStatic.GetValueFromJson(jEn.DeHeadInfo(done), "Subject"));
                // Within one second no second confirmation appears after the Yes.
                Assert.Null(Ui.Answer(DialogResult.No, 1));     // asked once only
            }
            finally
            {
                Ui.Do(() => { VideoPlayerHelper.current._班级来自免费节点 = true; VideoPlayerHelper.current._班级已过期 = expired; });
            }
        }

        [Fact]
        public void DownloadInPlayerGoesToTheFolderOfVideoSaveDirIndex()
        {
            const long id = 906003;     // this test's own video (the clip of 50101): its file lands in a folder other developers share
            // Registers the video info under this id in VideoPlayerHelper.db, so the bf link below
            // can play it.
            VideoPlayerHelper.db.Set(id, Json(id, pcInfo.HardwareCode, "保存目录"));
            int dir = VideoPlayerHelper.videoSaveDirIndex;
            try
            {
                OpenFreeClass();
                Link(id, "bf");
                // Online playback: the player's Url is the current video's online Url.
                Assert.True(Ui.WaitFor(() => Info.Url == VideoPlayerHelper.current.shipin.Url && Info.PlayState == PlayStates.Playing));
                // The save folder index changes after playback has started and before the download
                // click, so the click must read it at that moment; the file then lands in
                // Folders[1] and not in Folders[0].
                VideoPlayerHelper.videoSaveDirIndex = 1;
                Ui.Call(Ui.Main, "btnDownLoad_Click", null, EventArgs.Empty);
                Assert.True(Ui.WaitFor(() => Done(id, 1)));
                Assert.False(File.Exists(Saved(id, 0)));
            }
            finally
            {
                VideoPlayerHelper.videoSaveDirIndex = dir;
                // Deletes the id's file from every folder, wherever it landed.
                foreach (string f in Folders) File.Delete(f + id + ".dalsatec");
            }
        }

        [Fact]
        public void DalsatecOfAnotherMachineIsRefusedAndOldFormatFileIsCopiedIntoTempFolderAndPlayed()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dl-tests");
            const long oldId = 906002;
            // The head carries a hardware code different from this machine's, so the program must
            // refuse the file.
            string other = Make(Path.Combine(dir, "906001.dalsatec"), 906001, "0123456789ABCDEF0123456789ABCDEF");
            string old = Make(Path.Combine(dir, "old.dalsatec"), oldId, pcInfo.HardwareCode);
            // The converted file is expected in the second folder, or in the first when only one
            // folder exists.
            string upgraded = Folders[Folders.Count == 1 ? 0 : 1] + oldId + ".dalsatec";
            try
            {
                // DragFileEventArgs makes the handler act as if the file were dropped on the
                // browser; the call is posted because the handler shows a modal box.
                Ui.Main.BeginInvoke(new Action(() => Ui.Call(Ui.Main, "browser_DragFile", Browser, new DragFileEventArgs(new[] { other }))));
                Assert.Contains("该视频不是在当前计算机上下载的", Ui.Answer(DialogResult.OK, 10, "未能播放，可能因为："));
                // A refused file is neither played nor decrypted into the temp folder.
                Assert.NotEqual(other, Info.Url);
                Assert.False(File.Exists(cStatic.TempFolder + "906001.0001.mp4"));

                Ui.Main.BeginInvoke(new Action(() => Ui.Call(Ui.Main, "browser_DragFile", Browser, new DragFileEventArgs(new[] { old }))));
                Assert.Contains("2013-03-26之前的文件规范", Ui.Answer(DialogResult.Yes, 10, "该过程可能需要几分钟，请稍候..."));
                Assert.True(Ui.WaitFor(() => Info.Url == cStatic.TempFolder + oldId + ".0001.mp4" && Info.PlayState == PlayStates.Playing));
                // The old-format file is saved under its id in the download folder and the dropped
                // original is removed.
                Assert.True(File.Exists(upgraded));
                Assert.False(File.Exists(old));
            }
            finally
            {
                Ui.Do(() => { if (Info.PlayState == PlayStates.Playing) Ui.Get<MPlayer>(Ui.Main, "mpv").Stop(); });
                File.Delete(upgraded);
                // Deleting the folder recursively also removes the foreign file that was never
                // moved.
                Directory.Delete(dir, true);
            }
        }

    }
}
