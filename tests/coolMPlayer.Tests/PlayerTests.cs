/*
 * Drives the running main form through its private handlers and checks what they do to the shared
 * static Info and to the form's "mpv" player. Every test runs Reset before and after itself,
 * because all tests share one main form, one Info and VideoPlayerHelper.current, and a leftover
 * full screen, log window or class video would change the next test's result. The tests play the
 * short clip Ui.Clip from a drop, the file dialog, the browser or navigation, and then assert on
 * Info, the controls and 播放器日志. The last two tests skip mpv: they build players with Make and feed
 * them mpv's lines through HandleLine and HandleExit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Skins.Forms;
using Xunit;

namespace coolMPlayer.Tests
{
    /// <summary> Files through mpv, player controls and 播放器日志; the rules that turn mpv's output into Info and events. </summary>
    public class PlayerTests : IDisposable
    {
        /// <summary>
        /// An expression-bodied property, so each access looks the field up again instead of
        /// keeping one player.
        /// </summary>
        static MPlayer Mpv => Ui.Get<MPlayer>(Ui.Main, "mpv");
        static T F<T>(string name) => Ui.Get<T>(Ui.Main, name);
        static void Call(string handler, params object[] args) => Ui.Call(Ui.Main, handler, args);
        static bool State(PlayStates s) => Ui.WaitFor(() => Info.PlayState == s);
        /// <summary>
        /// All three must hold together, so a Playing state left from the previous file does not
        /// pass before Info.Url names the new one.
        /// </summary>
        static bool Playing(string url) => Ui.WaitFor(() => Info.Url == url && Info.PlayState == PlayStates.Playing && Mpv.isBeginPlaying);
        /// <summary>
        /// The play/pause button is passed as the sender to the menu item's handler, so one handler
        /// serves both.
        /// </summary>
        static void PlayOrPause() => Call("暂停播放ToolStripMenuItem_Click", F<Control>("btn播放或暂停"), EventArgs.Empty);
        static void Key(Control c, Keys k) => Ui.Call(c, "WndProc", Message.Create(c.Handle, 0x100, (IntPtr)(int)k, IntPtr.Zero));   // a key for the focused control

        public PlayerTests() { Reset(); }
        public void Dispose() { Reset(); }

        /// <summary>
        /// Full screen is left first, so that back() in the full-screen test finds videoPanel on
        /// the main form again.
        /// </summary>
        static void Reset()
        {
            if (Ui.Do(() => F<Form>("fullScreen") != null)) Call("FullScreen", false, PlayStates.Playing);
            Ui.Do(() =>
            {
                Mpv.Close();
                VideoPlayerHelper.current.shipin = null;   // a local file, not a class video of an earlier test
                // ToList copies the matches first, because closing a form removes it from
                // Application.OpenForms while it is being enumerated.
                foreach (var f in Application.OpenForms.OfType<Form>().Where(f => f is frmLog || f is MessageBoxEx).ToList()) f.Close();
            });
            // UnreadableFileShowsMpvsReasonAndTheProgramGoesOn expects this same browser view
            // after a failed file.
            Call("setVisibleUI", VideoPlayerHelper.uiVisible.浏览器, true);
        }

        /// <summary>
        /// A single path in FileDrop format, the same shape a real drop onto the form carries.
        /// </summary>
        static void Drop(string file) => Call("frmMain_DragDrop", Ui.Main,
            new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

        /// <summary> A player as frmMain makes one (its video panel and window), fed mpv's lines by the test. </summary>
        static MPlayer Make() => new MPlayer(Ui.Do(() => F<Panel>("videoPanel").Handle), Ui.Main);

        /// <summary>
        /// The slider and the ThumbPosition event carry the same second, so the seek goes to s
        /// whichever of the two the handler reads.
        /// </summary>
        static void Seek(int s)
        {
            Ui.Do(() => F<Slider>("seekBar").Value = s);
            Call("seekBar_Scroll", F<Slider>("seekBar"), new ScrollEventArgs(ScrollEventType.ThumbPosition, s));
        }

        /// <summary>
        /// The pointer is moved to the panel's centre as well, so the cursor and the event's point
        /// agree.
        /// </summary>
        static void ClickVideo(string handler)
        {
            var p = F<Panel>("videoPanel");
            Ui.Do(() => Cursor.Position = p.PointToScreen(new System.Drawing.Point(p.Width / 2, p.Height / 2)));
            Call(handler, p, new MouseEventArgs(MouseButtons.Left, 1, p.Width / 2, p.Height / 2, 0));
        }

        [Fact]
        public void OpenFileAndDraggedFilesPlayInTheWindow()
        {
            string copy = Path.Combine(Path.GetTempPath(), "player-tests-clip.mp4");   // not the file played last
            // Overwrite is true, so a copy left by an earlier run does not stop the test.
            File.Copy(Ui.Clip, copy, true);
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop"));   // Mono's file dialog opens there (a message box stops it where there is none)
            // Posted with BeginInvoke, so the test thread does not wait on the click while the
            // file dialog it opens stays up.
            Ui.Main.BeginInvoke(new Action(() => F<ToolStripItem>("打开文件ToolStripMenuItem").PerformClick()));
            Form dialog = null;
            // The dialog is the open form that has an AcceptButton and is not a MessageBoxEx.
            Assert.True(Ui.WaitFor(() => (dialog = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.AcceptButton != null && !(f is MessageBoxEx))) != null));
            Ui.Do(() =>
            {
                // The editable (DropDown) combo box is the one that takes a typed path.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = copy;
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Assert.True(Playing(copy));
            // 320 is the clip's width, and the seek bar's maximum of 5 is the clip's length in
            // seconds.
            Assert.True(Ui.Do(() => F<Panel>("videoPanel").Visible && Info.HasVideo && Info.Width == 320 && F<Slider>("seekBar").Maximum == 5));
            // Elapsed and total time in hh:mm:ss, so 2 s into the 5 s clip reads as shown.
            Assert.True(Ui.WaitFor(() => F<Label>("labTime").Text == "00:00:02/00:00:05"), "the time label counts up");
            Call("browser_DragFile", F<Control>("browser"), new ExtendedWebBrowser2.DragFileEventArgs(new[] { Ui.Clip }));   // frmMain_DragDrop: Drop
            Assert.True(Playing(Ui.Clip));
            Ui.Do(() => { Drop(Ui.Clip); Drop(copy); });   // the second while the first is still readied in the background
            Assert.True(Playing(copy));
        }

        [Fact]
        public void OnlineVideoFromTheListResumesWhereItWasLeft()
        {
            // Restored in finally, so later tests see the same current.shipin whether or not this
            // test passes.
            var before = VideoPlayerHelper.current.shipin;
            try
            {
                // Each id gets its own url, so Playing can tell which video is on.
                Func<long, string> url = id => "http://127.0.0.1:8233/f4v/" + id + "/liuchang.mp4";
                foreach (long id in new[] { 50101L, 50102L })   // as the class's video list page caches them for its links
                    VideoPlayerHelper.db.Set(id, new VideoPlayerHelper.VideoInfo { ID = id, Orders = 1, Subject = "会计", Url = url(id) }.ToString());
                // Navigates the browser to UriIndex for that id and returns the url the player
                // should then report.
                Func<long, string> go = id => { Ui.Do(() => F<ExtendedWebBrowser2.ExtendedWebBrowser>("browser").Navigate(VideoPlayerHelper.UriIndex + "?i=" + id + "&a=bf")); return url(id); };

                Assert.True(Playing(go(50101)));
                Seek(3);
                Assert.True(Ui.WaitFor(() => Info.Duration >= 3));
                PlayOrPause();
                Assert.True(State(PlayStates.Paused));
                Assert.True(Playing(go(50102)));   // switching saves where the other one was
                // Info.Duration holds the play position, not the length. Paused at 3 s or later,
                // the position saved for 50101 must lie between 3 and 3.9.
                Assert.InRange(VideoPlayerHelper.dbGet<double>(VideoPlayerHelper.enumRap.Duration, 0d, 50101), 3d, 3.9d);
                var opened = Stopwatch.StartNew();
                Assert.True(Playing(go(50101)));
                // Reaching 3 s within the wait, and less than 3.5 s after opening, shows it jumped
                // to the saved spot instead of playing up from 0.
                Assert.True(Ui.WaitFor(() => Info.Duration >= 3, 2) && opened.Elapsed.TotalSeconds < 3.5);   // resumed
                Seek(4);
                Assert.True(State(PlayStates.Ended));
                Assert.True(Playing(go(50102)));
                // The default is -1, so a missing record fails. Only a stored 0 passes.
                Assert.Equal(0d, VideoPlayerHelper.dbGet<double>(VideoPlayerHelper.enumRap.Duration, -1d, 50101));   // played to its end: starts again at 0
            }
            finally { VideoPlayerHelper.current.shipin = before; }
        }

        [Fact]
        public void PlayPauseStopAndSeekChangeWhatMpvDoes()
        {
            Drop(Ui.Clip);
            Assert.True(Playing(Ui.Clip));
            var button = F<playOrPauseBtn>("btn播放或暂停");
            PlayOrPause();
            // Paused shows in three places at once: Info, the button and the window title.
            Assert.True(Ui.WaitFor(() => Info.PlayState == PlayStates.Paused && button.IsPaused && Ui.Main.Text.EndsWith(" - 已暂停")));
            var seekBar = F<Slider>("seekBar");
            Ui.Do(() => seekBar.Focus());
            Key(seekBar, Keys.Space);   // the form previews its controls' keys
            Assert.True(Ui.WaitFor(() => Info.PlayState == PlayStates.Playing && !button.IsPaused));
            ClickVideo("videoPanel_MouseClick");
            Assert.True(State(PlayStates.Paused));

            Ui.Click("停止ToolStripMenuItem");
            // 停止 ends the mpv process itself and puts the seek bar back to 0.
            Assert.True(Ui.WaitFor(() => !Mpv.IsRunning && Info.PlayState == PlayStates.Stopped && seekBar.Value == 0));
            PlayOrPause();   // plays again after 停止
            Assert.True(Playing(Ui.Clip));
            Seek(3);
            Assert.True(Ui.WaitFor(() => Info.Duration >= 3 && F<Label>("labTime").Text.StartsWith("00:00:03")));
        }

        [Fact]
        public void VolumeMuteAndSpeedControls()
        {
            // The saved Volume setting is put back right after playback starts, before any
            // assertion, so a failing test does not leave 40 in the configuration.
            var cfg = System.Data.Cool.config.currentConfig;
            string saved = cfg.appSettings<string>("Volume", null);
            cfg.appSettingsAddOrUpdate("Volume", "40");
            Drop(Ui.Clip);
            bool playing = Playing(Ui.Clip);
            if (saved == null) cfg.appSettingsDelete("Volume"); else cfg.appSettingsAddOrUpdate("Volume", saved);
            Assert.True(playing);
            var voiceBar = F<Slider>("voiceBar");
            Assert.True(Ui.Do(() => voiceBar.Value) == 40, "the saved volume");
            Ui.Do(() => voiceBar.Value = 30);
            // Setting the slider's value changes Info.Volume at once, with no wait.
            Assert.Equal(30, Info.Volume);
            Ui.Call(voiceBar, "OnMouseEnter", EventArgs.Empty);   // the wheel over the volume bar
            // One wheel notch (delta 120) while the pointer is over the volume bar raises it by 5:
            // 30 becomes 35.
            Call("frmMain_MouseWheel", Ui.Main, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Ui.Call(voiceBar, "OnMouseLeave", EventArgs.Empty);
            Assert.True(Info.Volume == 35 && Ui.Do(() => voiceBar.Value) == 35);

            var mute = F<PictureBox>("btn静音切换");
            Call("btn静音切换_Click", mute, EventArgs.Empty);
            // Mute shows as a non-null Tag on the button and a disabled volume bar. A second click
            // clears both.
            Assert.True(Ui.Do(() => mute.Tag != null && !voiceBar.Enabled));
            Call("btn静音切换_Click", mute, EventArgs.Empty);
            Assert.True(Ui.Do(() => mute.Tag == null && voiceBar.Enabled));

            var speed = F<NumericUpDown>("playSpeed");
            Ui.Do(() => F<ComboBox>("cbxPlaySpeed").SelectedItem = "1.5");
            Assert.Equal(1.5m, Ui.Do(() => speed.Value));
            int start = (int)Info.Duration + 1;   // at 1.5 three seconds of the clip pass in two
            // start is the next whole second, and waiting for it lines the stopwatch up with a
            // second boundary. Three clip seconds should then take about 2 s; Ended is also
            // accepted, since the 5 s clip may run out first.
            Assert.True(Ui.WaitFor(() => (int)Info.Duration >= start, 3));
            var watch = Stopwatch.StartNew();
            Assert.True(Ui.WaitFor(() => (int)Info.Duration >= start + 3 || Info.PlayState == PlayStates.Ended, 4));
            Assert.InRange(watch.Elapsed.TotalSeconds, 1.2, 2.6);

            var steps = new List<decimal>();
            // From 1.5: the fast arrow gives 1.6 and the slow arrow 1.5, a right click on slow
            // gives 1, 加速01 gives 1.1, 减速01 gives 1.0 and then 0.9, and 原速播放 gives 1. Decimal
            // keeps its scale, which is why both 1 and 1.0 appear.
            foreach (var b in new[] { "btnSpeedFast", "btnSpeedSlow", "-btnSpeedSlow", "加速01", "减速01", "减速01", "原速播放" })
            {
                if (b.StartsWith("btn") || b.StartsWith("-"))   // the arrows: left click ±0.1, right click 1.0
                    Call(b.TrimStart('-') + "_MouseClick", F<Control>(b.TrimStart('-')), new MouseEventArgs(b[0] == '-' ? MouseButtons.Right : MouseButtons.Left, 1, 1, 1, 0));
                else Ui.Click(b + "ToolStripMenuItem");
                steps.Add(Ui.Do(() => speed.Value));
            }
            Assert.Equal("1.6 1.5 1 1.1 1.0 0.9 1", string.Join(" ", steps));
            // The combo box shows the reset speed with one decimal place.
            Assert.Equal("1.0", Ui.Do(() => F<ComboBox>("cbxPlaySpeed").Text));

            Ui.Do(() => voiceBar.Value = 8);
            Call("btn静音切换_Click", mute, EventArgs.Empty);
            // Two steps up from the reset speed of 1 give 1.2.
            Ui.Click("加速01ToolStripMenuItem"); Ui.Click("加速01ToolStripMenuItem");
            Func<string[]> runs = () => Mpv.GetLog(false).Split('\n').Where(l => l.Contains(" --wid=")).ToArray();   // mpv's command lines in 播放器日志
            int before = runs().Length;
            try
            {
                Drop(Ui.Clip);   // the next file keeps them
                // A new command line in the log shows that mpv was started again for the next
                // file.
                Assert.True(Ui.WaitFor(() => runs().Length > before) && Playing(Ui.Clip));
                Assert.True(Ui.Do(() => voiceBar.Value == 8 && Info.Volume == 8 && mute.Tag != null && speed.Value == 1.2m));
                // Volume, mute and speed reach the new mpv as command-line options, in this order.
                Assert.Contains(" --volume=8 --mute=yes --speed=1.2 ", runs().Last());
            }
            finally { Call("btn静音切换_Click", mute, EventArgs.Empty); Ui.Click("原速播放ToolStripMenuItem"); }
        }

        [Fact]
        public void FullScreenAndBackAndZoom()
        {
            Drop(Ui.Clip);
            Assert.True(Playing(Ui.Clip));
            var panel = F<Panel>("videoPanel");
            var seekBar = F<Slider>("seekBar");
            // Full means a visible fullScreen form that holds videoPanel and covers the whole
            // screen the main form is on.
            Func<bool> full = () => Ui.Do(() => { var fs = F<Form>("fullScreen"); return fs != null && fs.Visible && panel.Parent == fs && fs.Bounds == Screen.FromControl(Ui.Main).Bounds; });
            Func<bool> back = () => Ui.Do(() => F<Form>("fullScreen") == null && panel.Parent == Ui.Main && panel.Visible);

            // Even indices enter full screen and odd ones leave it: button, Escape, double click,
            // Enter, then the menu item twice.
            var toggles = new Action[]
            {
                () => Call("全屏切换ToolStripMenuItem_Click", F<Control>("btnFullScreen"), EventArgs.Empty),   // the button
                () => Key(seekBar, Keys.Escape),
                () => { ClickVideo("videoPanel_MouseClick"); ClickVideo("videoPanel_MouseDoubleClick"); },   // a double click
                () => Key(seekBar, Keys.Enter),
                () => Ui.Click("全屏切换ToolStripMenuItem"), () => Ui.Click("全屏切换ToolStripMenuItem")
            };
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i]();
                Assert.True(i % 2 == 0 ? full() : back(), "toggle " + i);
                if (i == 2) System.Threading.Thread.Sleep(500);   // mpv reports the click's pause, then the play
                // No toggle may leave playback paused, including the double click, which is made
                // of two clicks.
                Assert.True(State(PlayStates.Playing));
            }

            try
            {
                foreach (var zoom in new[] { "50", "100", "150", "200", "最大可视化" })
                {
                    Ui.Click("缩放到" + zoom + "ToolStripMenuItem");
                    var wa = Screen.GetWorkingArea(Ui.Main);
                    // k is zoom/100 for the numeric entries. 最大可视化 has five characters, so it
                    // takes 100 and the screen limit wins. With a 1920×1040 working area: "200"
                    // gives min(2, 3.99, 6) = 2, a panel 480 high; 最大可视化 gives 3.99, about 959.
                    double k = Math.Min(zoom.Length < 4 ? int.Parse(zoom) / 100d : 100, Math.Min((wa.Height - 81d) / 240, wa.Width / 320d));
                    Assert.InRange(Ui.Do(() => panel.Height), (int)(240 * k) - 3, (int)(240 * k) + 3);
                    // The form must be exactly 6 px wider than the panel, and the bottom controls
                    // must still fit inside it.
                    Assert.True(Ui.Do(() => F<Panel>("panelPlayerBottom").Bottom <= Ui.Main.ClientSize.Height && Ui.Main.Width == panel.Width + 6));
                }
            }
            finally { Ui.Do(() => Ui.Main.Size = VideoPlayerHelper.sizeInit); }
        }

        [Fact]
        public void PlayingToTheEndEndsAndAClickPlaysAgain()
        {
            Drop(Ui.Clip);
            Assert.True(Playing(Ui.Clip));
            // Four seconds into the 5 s clip, it plays out to Ended within the wait.
            Seek(4);
            Assert.True(State(PlayStates.Ended));
            // At the end, mpv keeps running with the button shown as paused and seeking disabled.
            Assert.True(Ui.Do(() => F<playOrPauseBtn>("btn播放或暂停").IsPaused && !F<Slider>("seekBar").Enabled && Mpv.IsRunning));
            ClickVideo("videoPanel_MouseClick");
            Assert.True(Playing(Ui.Clip));
            Assert.True(Ui.Do(() => F<Slider>("seekBar").Enabled));
        }

        [Fact]
        public void PlayerLogShowsMpvsOutputThenNewLines()
        {
            Drop(Ui.Clip);
            Assert.True(Playing(Ui.Clip));
            Ui.Click("播放器日志ToolStripMenuItem");
            frmLog log = null;
            Assert.True(Ui.WaitFor(() => (log = Application.OpenForms.OfType<frmLog>().FirstOrDefault()) != null && log.Visible));
            // Counts mpv's "(+) Video" lines, the stream listing it prints for each file it opens.
            Func<int> videos = () => Ui.Do(() => log.Output.Split('\n').Count(l => l.StartsWith("(+) Video")));
            int before = videos();
            // A log opened mid-play already shows what mpv printed earlier.
            Assert.True(before > 0, "mpv's output so far");
            Drop(Ui.Clip);
            // Lines from the next file are added while the log stays open.
            Assert.True(Ui.WaitFor(() => videos() > before), "then new lines");
        }

        [Fact]
        public void UnreadableFileShowsMpvsReasonAndTheProgramGoesOn()
        {
            string bad = Path.Combine(Path.GetTempPath(), "player-tests-not-a-video.mp4");
            // Text under an .mp4 name, so mpv tries to open it and fails to recognize the format.
            File.WriteAllText(bad, "this is not a video");
            Drop(bad);
            // If no text comes back, "no message" makes the Contains assertion fail with a
            // readable value.
            Assert.Contains("Failed to recognize file format", Ui.Answer(DialogResult.OK, 20, "出错啦！") ?? "no message");
            // After the failure, nothing stays loaded: no url, no mpv, and the browser view again.
            Assert.True(Ui.WaitFor(() => Info.Url == null && !Mpv.IsRunning && VideoPlayerHelper.current.UI == VideoPlayerHelper.uiVisible.浏览器));
            Drop(Ui.Clip);
            Assert.True(Playing(Ui.Clip));
        }

        [Fact]
        public void StatusLinesGivePositionStateAndEnd()
        {
            var mp = Make();
            var secs = new List<int>();
            var states = new List<PlayStates>();
            mp.eSecondsChanged += (m, n, o) => secs.Add(n);
            mp.ePlayStateChanged += (m, n, o) => states.Add(n);
            // Info is static and shared with every other test, so it is cleared before lines are
            // fed and again at the end.
            Info.ResetInfo();

            mp.HandleLine("@@status|0.5|no|no|5.005", true);   // may come before the file is open
            Assert.Empty(secs);
            // Only the first three fields are checked here: length 5.005, width 320, height 240.
            // The position of 0.5, sent before the open line, is kept as Duration.
            mp.HandleLine("@@open|5.005|320|240|mp4|h264|aac|25", false);
            Assert.True(mp.isBeginPlaying && Info.HasVideo);
            Assert.Equal(new[] { 5.005, 320, 240, 0.5 }, new[] { Info.TotalLength, Info.Width, Info.Height, Info.Duration });
            mp.HandleLine("@@status|0.9|no|no|5.005", true);
            // The "[statusline] " prefix and the trailing escape sequence are stripped, leaving a
            // position of 2.04.
            mp.HandleLine("[statusline] @@status|2.04|no|no|5.005\u001b[K", true);
            Assert.Equal(2.04, Info.Duration);
            // Fields are position, paused flag, ended flag and length. The repeated "yes" raises
            // no second Paused, so states change only when the state differs.
            foreach (var s in new[] { "2.08|yes|no", "2.08|yes|no", "2.12|no|no", "5.04|no|yes" })
                mp.HandleLine("@@status|" + s + "|5.005", true);
            Assert.Equal("Playing,Paused,Playing,Ended", string.Join(",", states));
            // Seconds are reported only when the whole second changes: 0.9→0, 2.04→2, 5.04→5. 2.08
            // and 2.12 add nothing, and the 0.5 sent before the open line is not reported at all.
            Assert.Equal("0,2,5", string.Join(",", secs));
            mp.HandleExit(0);   // mpv quits after the end: still Ended
            Assert.Equal(PlayStates.Ended, Info.PlayState);

            var audio = Make();
            // Width and height of 0 leave HasVideo false.
            audio.HandleLine("@@open|5|0|0|mp3||mp3|0", false);
            audio.HandleLine("@@status|1|no|no|5", true);
            audio.HandleExit(1);   // killed while playing
            Assert.True(!Info.HasVideo && Info.PlayState == PlayStates.Stopped);
            // Leaves Info empty for the next test.
            Info.ResetInfo();
            Info.Url = null;
        }

        [Fact]
        public void ErrorsBeforeTheFileOpensAreTheFailureReason()
        {
            List<string> fails = new List<string>(), errors = new List<string>(), outs = new List<string>();
            int fonts = 0;
            Func<MPlayer> make = () =>
            {
                var m = Make();
                m.eFail += (p, s) => fails.Add(s); m.eErrorOut += (p, s) => errors.Add(s); m.eStdOut += (p, s) => outs.Add(s); m.eCachingFonts += (p, s) => fonts++;
                return m;
            };
            var mp = make();
            // A font-setup line is counted through eCachingFonts, so fonts ends at 1.
            mp.HandleLine("[osd/libass] Setting up fonts...", false);
            mp.HandleLine("[ffmpeg/demuxer] moov atom not found", true);
            mp.HandleLine("Failed to recognize file format.", false);
            // Error lines are only collected while the file opens. eFail waits for mpv's exit.
            Assert.Empty(fails);
            mp.HandleLine("Exiting... (Errors when loading file)", false);
            mp.HandleExit(2);
            // The lines collected before the exit are joined with NewLine into one failure reason.
            // The "Exiting..." line is left out.
            Assert.Equal(new[] { "[ffmpeg/demuxer] moov atom not found" + Environment.NewLine + "Failed to recognize file format." }, fails);
            Assert.True(errors.Count == 2 && fonts == 1);
            Assert.Contains("Failed to recognize file format.", mp.GetLog(false));

            make().HandleExit(1);   // mpv died without a word
            // With no collected lines, the failure text falls back to this message with the exit
            // code.
            Assert.Equal("播放器意外退出（退出码：1）", fails.Last());

            var playing = make();
            playing.HandleLine("@@open|5|320|240|mp4|h264|aac|25", false);
            playing.HandleLine("[ao/alsa] Playback open error", false);
            playing.HandleLine(" (+) Video --vid=1 ", false);
            // Output lines are trimmed before eStdOut gets them.
            Assert.Equal("(+) Video --vid=1", outs.Last());
            playing.HandleLine("Exiting... (Quit)", false);
            // After @@open, error lines go to eErrorOut, and the quit adds no failure.
            Assert.Equal(2, fails.Count);   // errors after opening are output, not failures
            Assert.Equal("[ao/alsa] Playback open error", errors.Last());
            // Clears the shared Info that the @@open line filled.
            Info.ResetInfo();
        }
    }
}
