// Stands in for MyDownloader's DownloadList control (MyDownloader.App.UI): the 下载器 list of video downloads.
using System;
using System.Collections.Generic;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Skins.Forms;
using coolMPlayer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyDownloader.App.UI
{
    /// <summary>Downloads videos over HTTP (at most two at a time) and stores each one, encrypted by jEn with the video's json
    /// as header, as "{ID}.dalsatec" in the folder chosen by VideoPlayerHelper.videoSaveDirIndex.</summary>
    public class DownloadList : UserControl
    {
        const int MaxRunning = 2;
        enum St { Waiting, Running, Ended }

        class Item
        {
            public long ID;
            public string Url, Json, Dest;
            public ListViewItem Row;
            public St State;
            public volatile bool Cancel;
            public volatile HttpWebRequest Req;
            public Thread Thread;
        }

        readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        readonly List<Item> items = new List<Item>();
        readonly SynchronizationContext ui;
        bool closed;

        public DownloadList()
        {
            list.Columns.Add("标题", 300);
            list.Columns.Add("大小", 90);
            list.Columns.Add("进度", 60);
            list.Columns.Add("状态", 260);
            Controls.Add(list);
            ui = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
        }

        /// <summary>MyDownloader's watch of the clipboard for copied addresses; this program keeps it off, so the value is only kept.</summary>
        public bool ClipboardMonitorEnabled { get; set; }

        /// <summary>Removes partial files left in the download folders by a run that ended during a download.</summary>
        public void Init()
        {
            foreach (string dir in Folders())
            {
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir, "*.dalsatec*.part")) Delete(f);
            }
        }

        /// <summary>Stops every download (running ones are cancelled and their partial files deleted).</summary>
        public void Close()
        {
            closed = true;
            foreach (Item it in items)
            {
                it.Cancel = true;
                HttpWebRequest r = it.Req;
                if (r != null) r.Abort();
                if (it.State == St.Waiting) End(it, "已取消");
            }
            foreach (Item it in items)
                if (it.Thread != null) it.Thread.Join(3000);
        }

        /// <summary>Queues one video (xz, cx, 下载): downloaded again even if it was downloaded before (the caller asked);
        /// OK when queued, Ignore when it is already in the list or has no video data (with a message).</summary>
        public DialogResult NewFileDownload(string url, string title, string json)
        {
            return Add(url, title, json, -1, false, true);
        }

        /// <summary>One video of 下载所有 (index = its place in the page). all = true asks once whether to download the page's
        /// videos: Yes (the caller stops asking) or Abort (the caller ends the batch). Videos already downloaded or queued
        /// are skipped silently (Ignore, Yes for the asking call); a queued one gives OK.</summary>
        public DialogResult NewFileDownload(string url, string title, string json, int index, bool all)
        {
            return Add(url, title, json, index, all, false);
        }

        DialogResult Add(string url, string title, string json, int index, bool all, bool single)
        {
            if (all && DialogResult.Yes != MessageBoxEx.Show(string.Format("从第{0}讲起下载本页所有尚未下载的视频？", index + 1),
                "批量下载", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, 30))
                return DialogResult.Abort;
            DialogResult skip = all ? DialogResult.Yes : DialogResult.Ignore;
            long id = cStatic.GetValueFromJsonAs(json, "ID", 0L);
            if (id <= 0 || cStatic.IsNullOrWhiteSpace(url))
            {
                if (single) MessageBoxEx.Show("该讲没有可下载的视频！", 2);
                return skip;
            }
            Item old = items.Find(x => x.ID == id);
            if (old != null && old.State != St.Ended)
            {
                if (single) MessageBoxEx.Show("该讲已在下载列表中！", 2);
                return skip;
            }
            if (!single && new VideoPlayerHelper.VideoInfo { ID = id }.isDownLoad) return skip;
            if (old != null)
            {
                list.Items.Remove(old.Row);
                items.Remove(old);
            }
            JObject o = (JObject)cStatic.ParseJson(json);
            o["hdcode"] = pcInfo.HardwareCode;
            Item it = new Item { ID = id, Url = url, Json = o.ToString(Formatting.None), Dest = Path.Combine(SaveFolder(), id + ".dalsatec") };
            it.Row = list.Items.Add(new ListViewItem(new[] { cStatic.IsNullOrWhiteSpace(title) ? id.ToString() : title, "", "0%", "等待" }));
            items.Add(it);
            StartNext();
            return all ? DialogResult.Yes : DialogResult.OK;
        }

        void StartNext()
        {
            if (closed) return;
            int running = items.FindAll(x => x.State == St.Running).Count;
            foreach (Item it in items)
            {
                if (running >= MaxRunning) break;
                if (it.State != St.Waiting) continue;
                it.State = St.Running;
                running++;
                Item t = it;
                it.Thread = new Thread(() => Run(t)) { IsBackground = true, Name = "download " + it.ID };
                it.Thread.Start();
            }
        }

        // Worker thread: the video goes to Dest.part, is encrypted to Dest.jen.part and then moved onto Dest.
        void Run(Item it)
        {
            string part = it.Dest + ".part", jen = it.Dest + ".jen.part", result = "已完成";
            try
            {
                Show(it, null, null, "连接中");
                string url = VideoPlayerHelper.getF4vUrl(it.Url, VideoPlayerHelper.videoTypeIndex, VideoPlayerHelper.videoServerIndex);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = req.ReadWriteTimeout = 30000;
                it.Req = req;
                if (it.Cancel) throw new OperationCanceledException();
                Directory.CreateDirectory(Path.GetDirectoryName(it.Dest));
                using (WebResponse resp = req.GetResponse())
                using (Stream input = resp.GetResponseStream())
                using (FileStream output = File.Create(part))
                {
                    long total = resp.ContentLength, got = 0;
                    byte[] buf = new byte[1 << 16];
                    int n, tick = 0;
                    while ((n = input.Read(buf, 0, buf.Length)) > 0)
                    {
                        if (it.Cancel) throw new OperationCanceledException();
                        output.Write(buf, 0, n);
                        got += n;
                        if (Environment.TickCount - tick > 200 || got == total)
                        {
                            tick = Environment.TickCount;
                            Show(it, SizeText(total > 0 ? total : got), total > 0 ? got * 100 / total + "%" : "", "下载中");
                        }
                    }
                    if (it.Cancel) throw new OperationCanceledException();
                    if (total > 0 && got != total) throw new IOException("数据不完整（" + got + "/" + total + "字节）");
                    Show(it, SizeText(got), "100%", "加密中");
                }
                jEn.Encrypt(part, jen, it.Json);
                File.Delete(part);
                if (File.Exists(it.Dest)) File.Delete(it.Dest);
                File.Move(jen, it.Dest);
            }
            catch (Exception ex)
            {
                Delete(part);
                Delete(jen);
                result = it.Cancel ? "已取消" : "失败：" + ex.Message;
            }
            Post(() =>
            {
                End(it, result);
                StartNext();
            });
        }

        void End(Item it, string state)
        {
            it.State = St.Ended;
            it.Row.SubItems[3].Text = state;
        }

        void Show(Item it, string size, string progress, string state)
        {
            Post(() =>
            {
                if (size != null) it.Row.SubItems[1].Text = size;
                if (progress != null) it.Row.SubItems[2].Text = progress;
                if (it.State == St.Running) it.Row.SubItems[3].Text = state;
            });
        }

        void Post(Action a)
        {
            try
            {
                ui.Post(s => { if (!IsDisposed) a(); }, null);
            }
            catch (InvalidOperationException) { }
        }

        static string SizeText(long bytes)
        {
            return bytes >= 1 << 20 ? (bytes / 1048576.0).ToString("0.0") + " MB" : (bytes / 1024.0).ToString("0.0") + " KB";
        }

        static void Delete(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
        }

        static List<string> Folders()
        {
            List<string> d = cStatic.GetTempFolderList(true, 0, true, "NTFS,FAT32,FAT16,exFAT");
            return d != null && d.Count > 0 ? d : new List<string> { cStatic.TempFolder };
        }

        static string SaveFolder()
        {
            List<string> d = Folders();
            int i = VideoPlayerHelper.videoSaveDirIndex;
            return d[i < d.Count ? i : 0];
        }
    }
}
