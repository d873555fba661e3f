/*
 * Drives one mpv child process at a time, which plays inside the given window handle: OpenFile
 * builds a command line, starts mpv with redirected streams and starts two background reader
 * threads, and later commands are written as text lines to mpv's stdin. Each reader splits the
 * output into lines, drops status lines that differ only in fractional seconds, and posts the rest
 * to the owner form's UI thread. There HandleLine turns them into updates of the static Info and
 * into events. A generation counter ties each posted action to the process that produced it, so
 * after Quit any late output or exit notice from an older mpv is ignored. Volume, mute and speed
 * set through the commands are remembered and passed on the command line of the next file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace coolMPlayer
{
    /// <summary>
    /// 播放核心：Debian 的 mpv 嵌入 videoPanel（--wid）。命令以 input.conf 文本命令写入 mpv 的 stdin（--input-ipc-client=fd://0），
    /// 状态来自 --term-playing-msg（stdout，每个文件一次 @@open|…）与 --term-status-msg（stderr，每帧一行 @@status|…）。
    /// 输出行经 HandleLine/HandleExit 转为 Info 与事件，事件都在 owner 的界面线程上引发。
    /// </summary>
    public class MPlayer
    {
        public delegate void PlayerHandler(MPlayer mpv);
        public delegate void MsgHandler(MPlayer mpv, string msg);
        public delegate void StateHandler(MPlayer mpv, PlayStates sNew, PlayStates sOld);
        public delegate void SecondsHandler(MPlayer mpv, int sNew, int sOld);

        public event PlayerHandler eBeforeNewFileOpen;
        public event PlayerHandler eFileOpened;
        public event MsgHandler eFail;
        public event MsgHandler eErrorOut;
        public event MsgHandler eStdOut;
        public event MsgHandler eCachingFonts;
        /// <summary>
        /// Raised from SetState and Stop only when the state really changes; sNew is the new state
        /// and sOld the previous one.
        /// </summary>
        public event StateHandler ePlayStateChanged;
        /// <summary>
        /// Raised with whole seconds of position, clamped to TotalLength; sOld is -1 for the first
        /// report after OpenFile.
        /// </summary>
        public event SecondsHandler eSecondsChanged;

        /// <summary>
        /// mpv expands this template once per opened file, and ParseOpen splits it on '|' in this
        /// order: duration, width, height, file format, video format, audio codec, fps; the ':0'
        /// fallbacks keep numeric fields parseable when a property is unavailable.
        /// </summary>
        internal const string OpenMsg = "@@open|${=duration:0}|${width:0}|${height:0}|${file-format:}|${video-format:}|${audio-codec-name:}|${container-fps:0}";
        /// <summary>
        /// Expanded on each status update: field 1 is the position (-1 when unknown), 2 the pause
        /// flag, 3 eof-reached, 4 the duration; flags come as yes/no.
        /// </summary>
        internal const string StatusMsg = "@@status|${=time-pos:-1}|${pause}|${eof-reached}|${=duration:0}";
        /// <summary>
        /// Only decides for stdout lines, since every stderr line already counts as an error in
        /// HandleLine.
        /// </summary>
        private static readonly Regex regexError = new Regex(@"\b(error|errors|failed|cannot|can't|could not|unable|no such)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex regexFonts = new Regex(@"font ?cache|setting up fonts|building font", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex regexFraction = new Regex(@"\.\d+", RegexOptions.Compiled);

        private readonly IntPtr videoHandle;
        private readonly Form owner;
        private Process proc;
        private StreamWriter stdin;
        /// <summary>
        /// Incremented by each Quit; readers and posted actions capture the value at start and run
        /// only while it still matches.
        /// </summary>
        private int gen;
        private bool opened, failed;
        /// <summary>
        /// -1 means no second reported yet for the current file.
        /// </summary>
        private int lastSecond = -1;
        private int volume = -1;        //经 SetVolume/Mute/Speed 设的值，下一个文件沿用
        private bool muted;
        private decimal speed = 1m;
        private string pendingStatus;
        /// <summary>
        /// Error lines seen before the file opened; FailReason joins them into the failure message.
        /// </summary>
        private readonly List<string> errLines = new List<string>();
        /// <summary>
        /// Guarded by a lock in AppendLog and GetLog.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();

        /// <summary>
        /// Output only reaches HandleLine while owner has a window handle and is not disposed,
        /// because Post drops it otherwise.
        /// </summary>
        public MPlayer(IntPtr videoHandle, Form owner)
        {
            this.videoHandle = videoHandle;
            this.owner = owner;
        }

        /// <summary> mpv 进程是否在运行 </summary>
        public bool IsRunning
        {
            get
            {
                // The field is copied first because Quit may null it; any exception from HasExited
                // counts as not running.
                Process p = proc;
                try { return p != null && !p.HasExited; }
                catch { return false; }
            }
        }

        /// <summary> 当前文件已打开并开始播放 </summary>
        public bool isBeginPlaying { get; private set; }

        #region 命令
        public void OpenFile(string url)
        {
            if (string.IsNullOrEmpty(url)) return;
            // Raised before the old mpv is quit, so handlers still see the previous file's Info.
            if (eBeforeNewFileOpen != null) eBeforeNewFileOpen(this);
            // Quit bumps the generation, so output or an exit notice still queued from the old mpv
            // is skipped.
            Quit();
            Info.ResetInfo();
            // BuildArgs reads Info.Volume, so the remembered volume must be restored after the
            // reset; with -1 (never set) the reset value is used.
            if (volume >= 0) Info.Volume = volume;
            Info.Url = url;
            opened = failed = false;
            isBeginPlaying = false;
            lastSecond = -1;
            pendingStatus = null;
            errLines.Clear();

            bool online = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            string path = online ? VideoPlayerHelper.getF4vUrl(url, VideoPlayerHelper.videoTypeIndex, VideoPlayerHelper.videoServerIndex) : url;
            string args = BuildArgs(path);
            Note(Info.MpvExeFullPath + " " + args);
            try
            {
                var psi = new ProcessStartInfo(Info.MpvExeFullPath, args)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                Process p = Process.Start(psi);
                proc = p;
                // No BOM, "\n" endings and AutoFlush, so each command arrives at mpv at once as
                // one clean line.
                stdin = new StreamWriter(p.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                // Read after Quit, so both readers tag their posts with this process's generation.
                int g = gen;
                StartReader(p, p.StandardOutput.BaseStream, false, g);
                StartReader(p, p.StandardError.BaseStream, true, g);
            }
            catch (Exception ex)
            {
                // On a start failure no process is kept and eFail carries the exception message;
                // the play state is left unchanged.
                proc = null;
                Fail(ex.Message);
            }
        }

        /// <summary> 播放；已停止或已播完时从头重新打开当前文件 </summary>
        public void Play()
        {
            // Unpausing needs a running mpv that has sent @@open and not reached the end; a
            // Stopped or Ended file is reopened from the start; while mpv is still opening nothing
            // happens.
            if (IsRunning && opened && Info.PlayState != PlayStates.Ended)
                Send("set pause no");
            else if ((Info.PlayState == PlayStates.Stopped || Info.PlayState == PlayStates.Ended) && !string.IsNullOrEmpty(Info.Url))
                OpenFile(Info.Url);
        }

        /// <summary> 暂停；已停止时没有可暂停的，像 MPlayer 的 pause（切换）那样重新开始播放（frmMain 对暂停以外的状态都调用 Pause） </summary>
        public void Pause()
        {
            // Ended does nothing; any other state sends the pause, which Send drops if no mpv
            // runs.
            if (Info.PlayState == PlayStates.Stopped) Play();
            else if (Info.PlayState != PlayStates.Ended) Send("set pause yes");
        }

        /// <summary> 停止：关闭 mpv，位置回到 0 </summary>
        public void Stop()
        {
            // Without a process there is nothing to stop and no event is raised.
            if (proc == null) return;
            PlayStates old = Info.PlayState;
            Quit();
            // Position goes back to 0 and is reported as a change from the last second, so the UI
            // position bar resets.
            Info.Duration = 0d;
            if (lastSecond > 0 && eSecondsChanged != null) eSecondsChanged(this, 0, lastSecond);
            lastSecond = 0;
            // Quit bumped the generation, so HandleExit for this process never runs and the state
            // has to be set here.
            Info.PlayState = PlayStates.Stopped;
            if (old != PlayStates.Stopped && ePlayStateChanged != null) ePlayStateChanged(this, PlayStates.Stopped, old);
        }

        /// <summary> 退出 mpv（稍等其退出，不退出则结束进程） </summary>
        public void Close()
        {
            // Unlike Stop, raises no events: Playing or Paused silently becomes Stopped, and Ended
            // or Unidentified stay as they are.
            Quit();
            if (Info.PlayState == PlayStates.Playing || Info.PlayState == PlayStates.Paused) Info.PlayState = PlayStates.Stopped;
        }

        public void Seek(double seconds)
        {
            // Negative values become 0; the value is written invariantly with up to three
            // decimals, e.g. 12.34567 gives "seek 12.346 absolute".
            if (seconds < 0) seconds = 0;
            Send("seek " + seconds.ToString("0.###", CultureInfo.InvariantCulture) + " absolute");
        }

        public void SetVolume(int volume)
        {
            // Clamps to 0..100, e.g. 150 becomes 100; the value is kept for the next file even if
            // Send finds no running mpv.
            volume = Math.Max(0, Math.Min(100, volume));
            Info.Volume = this.volume = volume;
            Send("set volume " + volume);
        }

        public void Mute(bool mute)
        {
            // Kept in the field so BuildArgs passes --mute=yes for the next file, even if no mpv
            // is running now.
            muted = mute;
            Send(mute ? "set mute yes" : "set mute no");
        }

        public void Speed(decimal speed)
        {
            // No range check; written invariantly, e.g. 1.5m gives "set speed 1.5", and reused on
            // the next file's command line.
            this.speed = speed;
            Send("set speed " + speed.ToString(CultureInfo.InvariantCulture));
        }

        public void ShowOsdMsg(string msg, int ms)
        {
            // Makes the text safe inside mpv's quoted command: backslashes and quotes are escaped,
            // '$' is doubled so it is not expanded as a property, CR is dropped and LF becomes the
            // \n escape so the command stays one stdin line; e.g. a"b$ becomes a\"b$$. ms is the
            // display time in milliseconds.
            string text = (msg ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "$$").Replace("\r", string.Empty).Replace("\n", "\\n");
            Send("show-text \"" + text + "\" " + ms);
        }

        /// <summary> 到目前为止的日志；clear 为 true 时读后清空 </summary>
        public string GetLog(bool clear)
        {
            lock (log)
            {
                string s = log.ToString();
                // Cleared under the same lock as the read, so no line is lost between reading and
                // clearing.
                if (clear) log.Length = 0;
                return s;
            }
        }
        #endregion

        /// <summary> mpv 的命令行（路径 path 放在最后） </summary>
        internal string BuildArgs(string path)
        {
            var sb = new StringBuilder();
            sb.Append("--wid=").Append(videoHandle.ToInt64()).Append(' ');
            sb.Append("--no-config --input-ipc-client=fd://0 --keep-open=yes --idle=no --ytdl=no --input-default-bindings=no --input-vo-keyboard=no --input-cursor=no --osc=no --msg-color=no ");
            sb.Append(Quote("--term-playing-msg=" + OpenMsg)).Append(' ').Append(Quote("--term-status-msg=" + StatusMsg)).Append(' ');
            // Volume comes from Info.Volume (restored in OpenFile), mute and speed from the
            // remembered fields.
            sb.Append("--volume=").Append(Info.Volume).Append(muted ? " --mute=yes" : "").Append(" --speed=").Append(speed.ToString(CultureInfo.InvariantCulture)).Append(' ');
            string vo = VideoPlayerHelper.vo, ao = VideoPlayerHelper.ao, more = VideoPlayerHelper.mplayerArgs;
            if (!string.IsNullOrWhiteSpace(vo)) sb.Append(Quote("--vo=" + vo.Trim())).Append(' ');
            if (!string.IsNullOrWhiteSpace(ao)) sb.Append(Quote("--ao=" + ao.Trim())).Append(' ');
            // The cache value is taken as KiB, e.g. 512 gives --demuxer-max-bytes=512KiB.
            sb.Append("--demuxer-max-bytes=").Append(VideoPlayerHelper.cache).Append("KiB ");
            // Extra arguments are appended without quoting, so one setting can hold several
            // options.
            if (!string.IsNullOrWhiteSpace(more)) sb.Append(more.Trim()).Append(' ');
            // "--" ends the options, so a path beginning with '-' is still taken as a file.
            return sb.Append("-- ").Append(Quote(path)).ToString();
        }

        private static string Quote(string s)
        {
            // Wraps the value in double quotes with backslashes and quotes escaped, e.g. a"b
            // becomes "a\"b".
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        #region 输出解析（不需要 mpv 也可调用）
        /// <summary> 处理 mpv 的一行输出（fromStdErr：来自 stderr），更新 Info 并引发相应事件 </summary>
        internal void HandleLine(string line, bool fromStdErr)
        {
            line = Clean(line);
            if (line.Length == 0) return;
            if (line.StartsWith("@@status|"))
            {
                // A status line before @@open is only held; after opening it updates Info
                // directly.
                if (opened) ParseStatus(line); else pendingStatus = line;
                return;
            }
            if (line.StartsWith("@@open|"))
            {
                ParseOpen(line);
                return;
            }
            // Every line other than @@status and @@open goes to the log.
            AppendLog(line);
            if (regexFonts.IsMatch(line) && eCachingFonts != null) eCachingFonts(this, line);
            // Each stderr line counts as an error; a stdout line only when regexError matches.
            bool isError = fromStdErr || IsErrorLine(line);
            if (isError)
            {
                if (!opened) errLines.Add(line);
                if (eErrorOut != null) eErrorOut(this, line);
            }
            else if (eStdOut != null) eStdOut(this, line);
            // An "Exiting..." line before the file opened means mpv gave up, e.g. "Exiting...
            // (Errors when loading file)"; "(Quit)" is mpv's answer to our own quit command and is
            // not a failure.
            if (!opened && !failed && line.StartsWith("Exiting...") && !line.Contains("(Quit)")) Fail(FailReason(line));
        }

        /// <summary> 去掉终端控制符与空白；状态行/打开行去掉 -v、--msg-module 加的模块前缀（如“[statusline] ”） </summary>
        private static string Clean(string line)
        {
            // Removes the ESC[K erase-to-end-of-line sequence before trimming.
            line = (line ?? string.Empty).Replace("\u001b[K", string.Empty).Trim();
            int i = line.IndexOf("@@status|", StringComparison.Ordinal);
            if (i < 0) i = line.IndexOf("@@open|", StringComparison.Ordinal);
            // Only cuts when the marker is after position 0, e.g. "[statusline] @@status|…"
            // becomes "@@status|…".
            return i > 0 ? line.Substring(i) : line;
        }

        /// <summary> mpv 的错误行（其中有 error/failed/cannot…） </summary>
        internal static bool IsErrorLine(string line)
        {
            // "Exiting..." lines are left to HandleLine's failure check rather than matched here.
            return line != null && !line.StartsWith("Exiting...") && regexError.IsMatch(line);
        }

        /// <summary> mpv 进程结束：文件未打开即为失败，播放中即为停止 </summary>
        internal void HandleExit(int exitCode)
        {
            isBeginPlaying = false;
            // mpv ending before @@open is a failure unless one was already reported; the message
            // is the collected error lines, or the exit-code text when there are none.
            if (!opened)
            {
                if (!failed) Fail(FailReason(string.Format("播放器意外退出（退出码：{0}）", exitCode)));
            }
            else if (Info.PlayState == PlayStates.Playing || Info.PlayState == PlayStates.Paused || Info.PlayState == PlayStates.Unidentified)
                SetState(PlayStates.Stopped);
        }

        private void ParseOpen(string line)
        {
            string[] f = line.Split('|');
            // A line with fewer than eight fields is ignored and the file stays unopened.
            if (f.Length < 8) return;
            Info.TotalLength = Num(f[1]);
            Info.Width = (int)Num(f[2]);
            Info.Height = (int)Num(f[3]);
            // Video needs both a positive width and a video format name.
            Info.HasVideo = Info.Width > 0 && f[5].Length > 0;
            Info.Prop = new Dictionary<string, string> { { "format", f[4] }, { "video", f[5] }, { "audio", f[6] }, { "fps", f[7] } };
            opened = true;
            isBeginPlaying = true;
            if (eFileOpened != null) eFileOpened(this);
            // Replays the status held back before opening, so the first position and state show at
            // once.
            if (pendingStatus != null)
            {
                string s = pendingStatus;
                pendingStatus = null;
                ParseStatus(s);
            }
        }

        private void ParseStatus(string line)
        {
            string[] f = line.Split('|');
            if (f.Length < 5) return;
            // An unknown position (-1) becomes 0, and a duration of 0 keeps the earlier
            // TotalLength.
            double pos = Math.Max(0d, Num(f[1])), total = Num(f[4]);
            if (total > 0) Info.TotalLength = total;
            // At the end of file the shown position is 0.
            Info.Duration = f[3] == "yes" ? 0d : pos;   //播完：位置回到 0
            int sec = (int)pos;
            // Keeps the reported second within the length, e.g. position 61.4 with length 60.9
            // gives min(61, 60) = 60.
            if (Info.TotalLength > 0) sec = Math.Min(sec, (int)Info.TotalLength);
            if (sec != lastSecond)
            {
                int old = lastSecond;
                lastSecond = sec;
                if (eSecondsChanged != null) eSecondsChanged(this, sec, old);
            }
            // eof-reached wins over the pause flag, so a kept-open finished file reads as Ended,
            // not Paused.
            SetState(f[3] == "yes" ? PlayStates.Ended : f[2] == "yes" ? PlayStates.Paused : PlayStates.Playing);
        }

        private void SetState(PlayStates s)
        {
            PlayStates old = Info.PlayState;
            if (s == old) return;
            Info.PlayState = s;
            if (ePlayStateChanged != null) ePlayStateChanged(this, s, old);
        }

        private void Fail(string reason)
        {
            // Logged with an [eFail] prefix through Note, so open log views see it too.
            failed = true;
            Note("[eFail] " + reason);
            if (eFail != null) eFail(this, reason);
        }

        /// <summary> 失败原因：文件打开前 mpv 的错误行，没有时用 fallback </summary>
        private string FailReason(string fallback)
        {
            return errLines.Count > 0 ? string.Join(Environment.NewLine, errLines.ToArray()) : fallback;
        }

        private static double Num(string s)
        {
            double d;
            // Empty or unparsable text gives 0; the invariant culture makes "12.5" parse whatever
            // the system locale is.
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0d;
        }
        #endregion

        #region 进程与线程
        private void Send(string cmd)
        {
            StreamWriter w = stdin;
            // Commands are dropped silently when no mpv is running; write errors from a closed
            // pipe are ignored.
            if (w == null || !IsRunning) return;
            try { w.WriteLine(cmd); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary> 让当前 mpv 退出；它之后的输出不再处理 </summary>
        private void Quit()
        {
            Process p = proc;
            StreamWriter w = stdin;
            // Bumped before anything else, so actions this process has already posted are skipped
            // when they run.
            gen++;
            proc = null;
            stdin = null;
            opened = false;
            isBeginPlaying = false;
            if (p == null) return;
            try
            {
                if (!p.HasExited)
                {
                    // Asks mpv to quit, waits up to 1.5 seconds, then kills it.
                    try { w.WriteLine("quit"); } catch (IOException) { }
                    if (!p.WaitForExit(1500)) p.Kill();
                }
            }
            catch (Exception) { }
            try { w.Dispose(); } catch (Exception) { }
            p.Dispose();
        }

        private void AppendLog(string line)
        {
            lock (log) log.Append(line).Append(Environment.NewLine);
        }

        /// <summary> 播放器自己写的一行（命令行、[eFail]）：记入日志，像 mpv 的输出一样经 eStdOut 送往打开着的播放器日志 </summary>
        private void Note(string line)
        {
            AppendLog(line);
            if (eStdOut != null) eStdOut(this, line);
        }

        private void StartReader(Process p, Stream s, bool isErr, int g)
        {
            // Background threads, so they do not keep the application alive.
            var t = new Thread(() => Read(p, s, isErr, g)) { IsBackground = true, Name = isErr ? "mpv stderr" : "mpv stdout" };
            t.Start();
        }

        private void Read(Process p, Stream s, bool isErr, int g)
        {
            // Reads raw characters rather than lines, so both '\r' and '\n' end a line and
            // '\r'-terminated status updates arrive without waiting for '\n'; the empty piece
            // between '\r' and '\n' is dropped by Emit.
            var reader = new StreamReader(s, new UTF8Encoding(false));
            var sb = new StringBuilder();
            var buf = new char[4096];
            string lastKey = null;
            try
            {
                int n;
                while ((n = reader.Read(buf, 0, buf.Length)) > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        char c = buf[i];
                        if (c == '\r' || c == '\n')
                        {
                            Emit(sb.ToString(), isErr, g, ref lastKey);
                            sb.Length = 0;
                        }
                        else sb.Append(c);
                    }
                }
            }
            catch (Exception) { }
            reader.Dispose();
            // Sends any last unterminated text once the stream ends.
            Emit(sb.ToString(), isErr, g, ref lastKey);
            // Only the stdout reader reports the exit, so HandleExit is posted once per process.
            if (isErr) return;
            int code = -1;
            // The exit code stays -1 if waiting or reading it throws.
            try { p.WaitForExit(); code = p.ExitCode; }
            catch (Exception) { }
            Post(g, () => HandleExit(code));
        }

        /// <summary> 在读取线程上：状态行只在整秒、暂停或结束标志变化时才送往界面线程 </summary>
        private void Emit(string line, bool isErr, int g, ref string lastKey)
        {
            line = Clean(line);
            if (line.Length == 0) return;
            if (line.StartsWith("@@status|"))
            {
                // lastKey belongs to this reader thread and is passed by reference, so each stream
                // is compared with its own last status line.
                string key = regexFraction.Replace(line, string.Empty);
                if (key == lastKey) return;
                lastKey = key;
            }
            Post(g, () => HandleLine(line, isErr));
        }

        private void Post(int g, Action a)
        {
            // The generation is checked when the action runs on the UI thread, not when it is
            // posted, so a Quit in between still cancels it.
            Action run = () => { if (g == gen) a(); };
            try
            {
                // Output is dropped while owner has no handle or is disposed; errors from
                // BeginInvoke during closing are ignored.
                if (!owner.IsDisposed && owner.IsHandleCreated) owner.BeginInvoke(run);
            }
            catch (Exception) { }
        }
        #endregion
    }
}
