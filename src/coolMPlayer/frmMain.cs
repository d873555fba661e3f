/*
 * Main window of a course video player that joins an embedded browser, a class tree, an MPlayer
 * wrapper drawing into videoPanel and a download list. Logging in or choosing a free trial runs
 * bwTv to build the class tree; clicking a class leaf runs bwBrowser, which loads version data,
 * fills cbxClassVer, writes an HTML video list and navigates to it. Link clicks in that page are
 * caught in browser_StartNavigate and passed to open, then through bwPlayer decryption and
 * doServerCmd checks to mpv.OpenFile, after which mpv events drive the controls. State is shared
 * through the static VideoPlayerHelper.current and Info, and setVisibleUI switches among the
 * browser, downloader, player and loading views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Skins.Forms;
using System.Windows.Skins.Forms.Theme;
using ExtendedWebBrowser2;
using fastJSON;
using MyDownloader.App.UI;

namespace coolMPlayer
{
    #region IFace：主窗体+WebBrowser互操作
    /// <summary>
    /// Several handlers here run from BackgroundWorker threads or worker callbacks; the UI changes
    /// on those paths are routed through winInvoker, and setVisibleUI wraps its whole body the same
    /// way, so it can be called from either thread.
    /// </summary>
    public class frmMain : FormEx
    {
        /// <summary>
        /// Interop call into urlmon used only by DisableSound; PreserveSig means the HRESULT comes
        /// back as the return value instead of being thrown, and DisableSound ignores it.
        /// </summary>
        [DllImport("urlmon.dll")]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        public static extern Int32 CoInternetSetFeatureEnabled(Int32 FeatureEntry, [MarshalAs(UnmanagedType.U4)] Int32 dwFlags, bool fEnable);

        /// <summary>
        /// Scope flags for CoInternetSetFeatureEnabled; DisableSound passes each one in its own
        /// call together with FEATURE_DISABLE_NAVIGATION_SOUNDS.
        /// </summary>
        private const int SET_FEATURE_ON_THREAD = 0x00000001;
        private const int SET_FEATURE_ON_PROCESS = 0x00000002;
        private const int SET_FEATURE_IN_REGISTRY = 0x00000004;
        private const int SET_FEATURE_ON_THREAD_LOCALMACHINE = 0x00000008;
        private const int SET_FEATURE_ON_THREAD_INTRANET = 0x00000010;
        private const int SET_FEATURE_ON_THREAD_TRUSTED = 0x00000020;
        private const int SET_FEATURE_ON_THREAD_INTERNET = 0x00000040;
        private const int SET_FEATURE_ON_THREAD_RESTRICTED = 0x00000080;
        private const int FEATURE_DISABLE_NAVIGATION_SOUNDS = 21;

        /// <summary>
        /// Created once in the constructor around videoPanel's window handle; every play, pause,
        /// seek, volume and speed command in this form goes through this instance, and its events
        /// drive the seek bar, time label and view switching.
        /// </summary>
        private readonly MPlayer mpv;
        /// <summary>
        /// Set only when the first command-line argument names an existing file; frmMain_Load opens
        /// it after the browser and controls are ready.
        /// </summary>
        private string paraPlayUrl = null;  //用于保存main的参数：PlayUrl
        /// <summary>
        /// Process id passed in by the caller; it is killed at the end of frmMain_Load and also
        /// before the hardware-code mismatch message in open.
        /// </summary>
        private int paraLoadingProcessId;

        /// <summary>
        /// One node reused in three roles: the login prompt, the loading-progress line and the
        /// container for free-trial classes. It is static, login and logout re-add it after
        /// clearing the tree, and NodeSorter recognises it by the Name set in the constructor.
        /// </summary>
        internal static TreeNode tn233FreeClass;
        /// <summary>
        /// Built on the first setVisibleUI call and then reused; it is the full list handed to
        /// VideoPlayerHelper.SetVisible for every view.
        /// </summary>
        private Control[] allControls = null;
        /// <summary>
        /// Cleared only after the network test in bwTv_DoWork returns without an exception, so a
        /// failed test is tried again on the next tree build.
        /// </summary>
        private bool isFirstRun = true;

        /// <summary>
        /// Play state taken at the single click that precedes a double click;
        /// videoPanel_MouseDoubleClick passes it to FullScreen so the pause toggled by that first
        /// click is undone.
        /// </summary>
        private PlayStates psBeforeMouseClick = PlayStates.Unidentified;

        /// <summary>
        /// Lays out the form, creates the placeholder tree node and the player, and records the
        /// command-line file; nothing is opened or fetched until frmMain_Load.
        /// </summary>
        public frmMain(int loadProcessId, params string[] args)
        {
            InitializeComponent();

            this.cbxClassVer.Width = 150;
            this.Size = VideoPlayerHelper.sizeInit;

            this.CenterToScreen();

            paraLoadingProcessId = loadProcessId;

            // Text starts with the prefix that nodeClick tests to route a click on this node to
            // the login handler.
            tn233FreeClass = new TreeNode("请先登录…");
            tn233FreeClass.Name = "ksdFreeNodeBy彭正军";
            this.tvNav.Nodes.Add(tn233FreeClass);

            // The player renders into videoPanel's handle, so videoPanel must exist before this
            // line; InitializeComponent above creates it.
            mpv = new MPlayer(this.videoPanel.Handle, this);
            mpv.eBeforeNewFileOpen += mpv_eBeforeNewFileOpen;
            mpv.eErrorOut += mpv_eErrorOut;
            mpv.eFail += mpv_eFail;
            mpv.eFileOpened += mpv_eFileOpened;
            mpv.ePlayStateChanged += mpv_ePlayStateChanged;
            mpv.eSecondsChanged += mpv_eSecondsChanged;
            mpv.eCachingFonts += mpv_eCachingFonts;

            mpv.eStdOut += mpv_eStdOut;

            this.MouseWheel += frmMain_MouseWheel;

            ThemeManager.ApplyTheme("dalsatec");

            // Video and loading panels share one position so switching between the loading and
            // player views only changes which one is visible.
            this.videoPanel.Location = this.loadingVideo.Location = new Point(3, 26);
            this.menuTop.Location = new Point(VideoPlayerHelper.sizeInit.Width - this.menuTop.Width - 60, 1);

            this.seekBar.Value = 0;

            // Only args[0] is considered, and only if it is an existing file; anything else, such
            // as a web address, is ignored here.
            string argFile = null;
            if (args != null && args.Length > 0)
            {
                argFile = args[0];
                if (File.Exists(argFile))
                {
                    paraPlayUrl = argFile;
                }
            }
        }

        /// <summary>
        /// Raised while the player builds its font cache on first use; the title shows a waiting
        /// message instead of the file name.
        /// </summary>
        private void mpv_eCachingFonts(MPlayer mpv, string msg)
        {
            setFormText("233网校播放器：首次使用，软件初始化（可能需要数分钟）…", false);
        }

        /// <summary>
        /// On a player failure the process is closed, the seek bar and time label reset and
        /// Info.Url cleared, so a later open of the same path is not mistaken for the current file
        /// by isSameUrl; the view then returns to the browser.
        /// </summary>
        private void mpv_eFail(MPlayer mpv, string failMsg)
        {
            mpv.Close();
            this.labTime.Text = "00:00:00/00:00:00";
            this.seekBar.Value = 0;
            Info.Url = null;
            setVideoControlEnable(false);
            MessageBoxEx.Show(failMsg, "出错啦！");
            setVisibleUI();
        }

        private void mpv_eBeforeNewFileOpen(MPlayer mpv)
        {
            // Index 1 is the "1.0" item; changing the selection raises
            // cbxPlaySpeed_SelectedIndexChanged, which sets playSpeed and then mpv.Speed, so every
            // new file starts at normal speed.
            this.cbxPlaySpeed.SelectedIndex = 1;   //恢复语速到1.0
        }

        private void mpv_eSecondsChanged(MPlayer mpv, int sNew, int sOld)
        {
            // The first seconds tick after loading moves the form from the loading view to the
            // player; closeMplayer2 is false so the switch does not close the player that is now
            // playing.
            if (VideoPlayerHelper.current.UI == VideoPlayerHelper.uiVisible.播放器Loading || VideoPlayerHelper.current.UI == VideoPlayerHelper.uiVisible.播放器)
                if (!this.videoPanel.Visible)
                    setVisibleUI(VideoPlayerHelper.uiVisible.播放器, false);

            if (VideoPlayerHelper.current.UI == VideoPlayerHelper.uiVisible.播放器)
            {
                this.loadingVideo.Visible = false;
                this.videoPanel.Visible = true;
            }
            
            // allowWhiteSpace is true here, so even a blank file name is written to the title.
            setFormText(Info.FileName, true);
            this.seekBar.Value = sNew;
            // Example: sNew 75 with TotalLength 3600.7 gives "00:01:15/01:00:00"; the cast to long
            // drops the fraction before formatting.
            this.labTime.Text = TimeSpan.FromSeconds(sNew) + "/" + TimeSpan.FromSeconds((long)Info.TotalLength);
        }

        private void mpv_eErrorOut(MPlayer mpv, string msg)
        {
            //只有在播放器尚未开始播放并且Info是初始状态的时候，才把错误输出显示到加载界面
            if (!mpv.isBeginPlaying && Info.Duration <= 0d && Info.PlayState == PlayStates.Unidentified)
            {
                setVisibleUI(VideoPlayerHelper.uiVisible.播放器Loading);
                setFormText(msg, false);
            }
        }

        /// <summary>
        /// Maps each player state to OSD text, tooltip, title suffix and button image; Unidentified
        /// and Stopped leave the UI unchanged.
        /// </summary>
        private void mpv_ePlayStateChanged(MPlayer mpv, PlayStates sNew, PlayStates sOld)
        {
            switch (sNew)
            {
                case PlayStates.Unidentified:
                    break;

                case PlayStates.Playing:
                    // A one-space message for 100 ms replaces the pause message, which Paused
                    // shows with int.MaxValue as its duration.
                    mpv.ShowOsdMsg(" ", 100);
                    this.toolTip.SetToolTip(this.videoPanel, string.Empty);
                    // Removes the " - 已暂停" suffix that Paused appends, so the title does not grow
                    // across repeated pause and play cycles.
                    if ((this.Text.EndsWith(" - 已暂停"))) this.Text = this.Text.TrimEnd(new char[] { '停', '暂', '已', ' ', '-' });
                    this.btn播放或暂停.toPause();
                    break;

                case PlayStates.Paused:
                    mpv.ShowOsdMsg("已暂停", int.MaxValue);
                    this.toolTip.SetToolTip(this.videoPanel, "已暂停，单击视频继续播放。");
                    this.Text += " - 已暂停";
                    this.btn播放或暂停.toPlay();
                    break;

                case PlayStates.Stopped:
                    break;

                case PlayStates.Ended:
                    // At the end all controls are disabled, then play, previous and next are
                    // turned back on; pressing play in this state reopens Info.Url through
                    // 暂停播放ToolStripMenuItem_Click.
                    this.seekBar.Value = 0;
                    this.seekBar.Enabled = false;
                    setVideoControlEnable(false);
                    this.btn播放或暂停.Enabled = this.btn上一讲.Enabled = this.btn下一讲.Enabled = true;
                    this.toolTip.SetToolTip(this.videoPanel, string.Format("单击播放“{0}”", this.Text));
                    this.btn播放或暂停.toPlay();
                    this.toolTip.SetToolTip(this.btn播放或暂停, this.btn播放或暂停.IsPaused ? "播放" : "暂停");
                    break;
            }
        }

        private void mpv_eStdOut(MPlayer mpv, string msg)
        {
            //只有在播放器尚未开始播放并且Info是初始状态的时候，才切换到加载界面
            if (mpv != null && msg != null && mpv.IsRunning && !mpv.isBeginPlaying && Info.PlayState == PlayStates.Unidentified)
            {
                setVisibleUI(VideoPlayerHelper.uiVisible.播放器Loading);
            }
        }

        private void mpv_eFileOpened(MPlayer mpv)
        {
            // The seek bar works in whole seconds: its Maximum is the file length cast to int, and
            // seekBar_Scroll seeks to Value directly.
            this.seekBar.Minimum = 0;
            this.seekBar.Maximum = (int)Info.TotalLength;
            this.voiceBar.Value = Info.Volume;
            this.toolTip.SetToolTip(this.voiceBar, string.Format("音量：{0}%", Info.Volume));
            setVideoControlEnable(true);        //启用【控制】之类菜单项
            setVisibleUI(VideoPlayerHelper.uiVisible.播放器, false);
            mpv.Play();

            // Resume needs the option on, a current video with a positive ID, and a stored
            // Duration above zero; that value is written by Close, playByOnlineVideoID and
            // browser_StartNavigate under the same ID.
            if ((VideoPlayerHelper.current.shipin != null) && (VideoPlayerHelper.current.shipin.ID > 0) && VideoPlayerHelper.autoResumeDuration)
            {
                double duration = VideoPlayerHelper.dbGet<double>(VideoPlayerHelper.enumRap.Duration, 0d, VideoPlayerHelper.current.shipin.ID);
                if (duration > 0) mpv.Seek(duration);
            }
        }

        /// <summary> 【Main】的加载事件 </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            // Runs after the constructor: restores volume and speed, opens the index page, wires
            // the timer and history events, opens the command-line file, checks write access, then
            // starts auto-login or shows tips, and finally kills the loading process.
            ShowInTaskbar = true;
            themeEdit1.Visible = cStatic.isAuthorPC;
            this.cbxPlaySpeed.SelectedIndex = 1;
            // Falls back to 67 when no volume was saved; frmMain_FormClosing stores the slider
            // value under the same key.
            this.voiceBar.Value = config.currentConfig.appSettings<int>("Volume", 67);   //音量条取记录的音量，未播放时关闭也不丢

            this.browser.Url = VideoPlayerHelper.UriIndex;
            // Index 0 is the placeholder item added to cbxClassVer in InitializeComponent.
            this.cbxClassVer.SelectedIndex = 0;

            cStatic.OnTimer += cStatic_OnTimer;
            this.browser.CanGoBackChanged += browser_CanGoBackChanged;
            this.browser.CanGoForwardChanged += browser_CanGoForwardChanged;

            // paraPlayUrl is null when no usable argument was given, and File.Exists returns false
            // for null, so nothing is opened then.
            if (File.Exists(paraPlayUrl)) open(paraPlayUrl, false);

            bool isAdm = cStatic.IsAdministrator;
            bool isWriteableTempFolder = cStatic.IsWriteableDirectory(cStatic.TempFolder);
            bool isWriteableConfig = config.currentConfig.IsWritable;
            // The prompt appears only for a non-administrator whose temp folder or config file is
            // not writable; cStatic.Exit runs afterwards whatever the answer, after ReStartAsAdmin
            // has been called when OK was chosen.
            if (!isAdm && !(isWriteableTempFolder && isWriteableConfig))
            {
                if (DialogResult.OK == MessageBoxEx.Show(string.Format("您的系统安全限制过高，233网校播放器需要以管理员模式运行。\r\n\r\nIsAdmin：{0}\r\n临时目录可写：{1}\r\n配置文件可写：{2}", isAdm, isWriteableTempFolder, isWriteableConfig), "需要管理员权限！", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 10)) cStatic.ReStartAsAdmin(true);
                cStatic.Exit(1256);
            }
            打开URLToolStripMenuItem.Visible = cStatic.isAuthorPC;
            setVisibleUI();
            downloadList1.Init();

            if (config.currentConfig.appSettings("autoLogin", false))
            {
                if (tn233FreeClass != null) tn233FreeClass.Text = "尝试登录，请稍候...";
                // The worker only posts login back to the form through winInvoker.Invoke with
                // isAutoLogin and askBeforeLogout both true; when that login starts bwTv, doTips
                // runs from bwTv_RunWorkerCompleted instead of the else branch here.
                BackgroundWorker bwLogin = new BackgroundWorker() {WorkerReportsProgress = false, WorkerSupportsCancellation = false};
                bwLogin.DoWork += (object sender1, DoWorkEventArgs e1) =>
                                    {
                                        winInvoker.Invoke(this, login, true, true, config.currentConfig.appSettings("autoLoginInterval", 600));
                                        System.Windows.Forms.Application.DoEvents();
                                    };
                bwLogin.RunWorkerAsync();
            }
            else
            {
                #region 弹出安装新功能提示
                doTips(); 
                #endregion
            }

            // Killed last so the loading process stays up while the window above finishes loading.
            VideoPlayerHelper.killProcessByID(paraLoadingProcessId);
        }

        /// <summary>
        /// Shows the release notes while a counter stored per assemblyDateTimeStr is below 5: each
        /// No adds one, Yes sets it to 10. Example: four No answers leave 4 and the notes show once
        /// more; a fifth No makes it 5 and they stop. Every exception is swallowed.
        /// </summary>
        private static void doTips()
        {
            try
            {
                int currentTipsTimes = VideoPlayerHelper.dbGet<int>(VideoPlayerHelper.enumRap.提示启动信息的次数, 0, valConst.assemblyDateTimeStr);

                if (currentTipsTimes < 5)
                {
                    string tips = "1、★全新设计的数据获取和加载机制，极速加载课程数据；\r\n2、新增自动进度记忆功能；\r\n3、新增离线模式，加快在网速很慢时候的数据加载；\r\n4、新的意见反馈功能；\r\n5、修复某些情况下报“文件正由另一进程使用”错误的bug；\r\n6、其他bug修复...\r\n\r\n下次启动不再提示该消息？\n";

                    if (DialogResult.Yes == MessageBoxEx.Show(tips, "欢迎使用233网校播放器，本版更新日志：", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                        currentTipsTimes = 10;
                    else
                        currentTipsTimes++;
                    VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.提示启动信息的次数, currentTipsTimes, valConst.assemblyDateTimeStr);
                }
            }
            catch { }

        }

        private void cStatic_OnTimer(ulong index, DateTime dt)
        {
            // The check is skipped in debug, on the author's machine, for ticks with index 0 or 1,
            // in free-only mode and when no token exists.
            if (!cStatic.isDebug && !cStatic.isAuthorPC && index > 1 && !VideoPlayerHelper.current._仅免费版 && Info.LoginToken != null)
            {
                string html;
                try
                {
                    string url = cStatic.GetServerUrl("msg&u={0}", Info.LoginToken);
                    html = cStatic.GetHtmlSrcByUrl(url);
                }
                catch { html = string.Empty; }

                if (!cStatic.IsNullOrWhiteSpace(html))
                {
                    string remoteHardwareCode = cStatic.GetValueFromJson(html, "hdcodeLogin");
                    // When the server reports a login hardware code that differs from this
                    // machine's, the account is logged out and a message is shown.
                    if (!cStatic.IsNullOrWhiteSpace(remoteHardwareCode) && remoteHardwareCode != pcInfo.HardwareCode)
                    {
                        #region 注销当前帐号
                        // The menu text reads "注销" while logged in, so login takes the logout
                        // branch, and askBeforeLogout false skips the confirmation box.
                        winInvoker.Invoke(this, login, false, false, 0);
                        browserMsg(string.Format("账号在另一电脑【机器码:{0}】登录，您被迫下线！请注意账号安全！", remoteHardwareCode), false);
                        #endregion
                    }
                }
            }
        }

        private void browser_CanGoForwardChanged(object sender, EventArgs e)
        {
            // The history buttons mirror the browser's CanGoForward and CanGoBack flags each time
            // they change.
            this.btn前进.Enabled = this.browser.CanGoForward;
        }

        private void browser_CanGoBackChanged(object sender, EventArgs e)
        {
            this.btn后退.Enabled = this.browser.CanGoBack;
        }
        #endregion

        /// <summary> 更改音量 </summary>
        private void frmMain_MouseWheel(object sender, MouseEventArgs e)
        {
            if (this.voiceBar.IsMouseInside)
            {
                // The wheel changes volume only while the pointer is over voiceBar, in steps of 5
                // from Info.Volume; example: 67 becomes 72 on an upward turn.
                this.voiceBar.Value = Info.Volume + ((e.Delta > 0) ? 5 : -5);
            }
        }

        private void UpdateVolume(int newVol)
        {
            // Only values from 1 to 100 reach the player, and only while it runs; otherwise
            // nothing happens and Info.Volume keeps its old value.
            if (newVol > 0 && newVol <= 100 && mpv.IsRunning)
            {
                mpv.SetVolume(newVol);
                Info.Volume = newVol;
                mpv.ShowOsdMsg(string.Format("音量:{0}%", newVol), 500);
            }
        }

        /// <summary>
        /// Sizes the window to the video times a magnification, shrinking it to fit the screen; it
        /// acts only when the browser split view is hidden and a file is loaded, and leaves full
        /// screen first.
        /// </summary>
        private void resizeByVideo(double magnification = 1)
        {
            if (!this.splitContainer1.Visible && !string.IsNullOrEmpty(Info.FileName))
            {
                FullScreen(false, Info.PlayState);
                this.WindowState = FormWindowState.Normal;
                Rectangle wa = Screen.GetWorkingArea(this);
                // A negative magnification is replaced by 1; the 81 pixels reserve the strip below
                // the video, the same figure frmMain_Resize subtracts.
                if (magnification < 0) magnification = 1d;
                const double BottomHeight = 81d;
                // Example: work area 1920x1040, video 1280x720, magnification 2: 1440 exceeds 959,
                // so the ratios are 959/720 = 1.33 and 1920/1280 = 1.5, and the smaller, 1.33, is
                // used.
                if (wa.Height - BottomHeight < Info.Height * magnification || wa.Width < Info.Width * magnification)
                {
                    double vw = (wa.Height - BottomHeight) / Info.Height;
                    double vh = (float)wa.Width / (float)(Info.Width);
                    magnification = vw < vh ? vw : vh;
                }
                // Width is never below 900 pixels; a video with no known size is treated as 400 by
                // 300.
                this.videoPanel.Width = Math.Max((int)((Info.Width > 0 ? Info.Width : 400) * magnification), 900);
                this.videoPanel.Height = (int)((Info.Height > 0 ? Info.Height : 300) * magnification);
                resizeBottomControl();

                // Setting Size raises frmMain_Resize, which re-derives the video and loading
                // panels from the new form size.
                this.Size = new Size(this.videoPanel.Width + 6, this.seekBar.Bottom + 40);
                this.CenterToScreen();
                mpv.ShowOsdMsg(string.Format("尺寸:{0}%", (magnification * 100d).ToString("0.00")), 500);
            }
        }

        /// <summary> 调整窗口尺寸 </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            // Both panels keep 6 pixels of width and 81 of height for the border and the bottom
            // controls.
            this.loadingVideo.Width = this.videoPanel.Width = this.Width - 6;
            this.loadingVideo.Height = this.videoPanel.Height = this.Height - 81;

            // The version combo box stays 145 pixels left of the browser's right edge.
            this.cbxClassVer.Location = new Point(this.browser.Right - 145, this.cbxClassVer.Top);
            resizeBottomControl();
        }

        /// <summary>
        /// Places the bottom strip under videoPanel; example: a 900-pixel panel gives an 869-pixel
        /// seek bar with the 14-pixel speed arrows at each end.
        /// </summary>
        private void resizeBottomControl()
        {
            #region 底部Player控件们
            this.btnSpeedSlow.Location = new Point(4, this.videoPanel.Bottom + 2);
            this.seekBar.Location = new Point(this.btnSpeedSlow.Right, this.videoPanel.Bottom);
            this.seekBar.Width = this.videoPanel.Width - (31);
            this.btnSpeedFast.Location = new Point(this.seekBar.Right, this.videoPanel.Bottom + 2);
            // The control panel keeps a fixed width of 571 pixels whatever the video width.
            this.panelPlayerBottom.Width = 571;
            this.panelPlayerBottom.Location = new Point(3, this.seekBar.Bottom); 
            #endregion

        }

        /// <summary>
        /// The menu text decides the branch: "登录" means logged out and starts login, any other text
        /// starts logout. Automatic login calls the login button handler directly without showing
        /// the dialog.
        /// </summary>
        private void login(bool isAutoLogin, bool askBeforeLogout)
        {
            if (this.登录ToolStripMenuItem.Text == "登录")
            {
                frmLogin frm = new frmLogin();
                if (isAutoLogin)
                    frm.btnLogin_Click(null, null);
                else
                    isAutoLogin = frm.ShowDialog() == DialogResult.OK;

                // Success needs a non-blank token; the name derived from it labels the menu and
                // progress node and is passed to bwTv, which then builds a member tree instead of
                // a free-trial tree.
                if (isAutoLogin && !cStatic.IsNullOrWhiteSpace(Info.LoginToken))
                {
                    string whoAreYou = Encrypt.DeMD5(Info.LoginToken);

                    this.注册ToolStripMenuItem1.Visible = this.注册ToolStripMenuItem.Visible = false;
                    this.登录ToolStripMenuItem1.Text = 登录ToolStripMenuItem.Text = "注销";
                    this.会员中心ToolStripMenuItem.Text = string.Format("您好,{0}", whoAreYou);
                    this.会员中心ToolStripMenuItem.Visible = true;

                    this.tvNav.Nodes.Clear();
                    this.tvNav.Nodes.Add(tn233FreeClass);
                    tn233FreeClass.Text = string.Format("为【{0}】加载班级...", whoAreYou);
                    // The login entry stays disabled until bwTv_RunWorkerCompleted turns it back
                    // on, so logout cannot run while the tree is building.
                    this.登录ToolStripMenuItem1.Enabled = false;

                    this.bwTv.RunWorkerAsync(whoAreYou);
                }
            }
            else
            {
                // Logout clears the token, the class ID list and ClassNode, resets the tree to the
                // placeholder, and returns the browser to the index page only when the browser
                // view is visible.
                if(!askBeforeLogout || MessageBoxEx.Show("确定要注销登录？", "请确认", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, 5) == DialogResult.OK)
                {
                    this.登录ToolStripMenuItem1.Text= 登录ToolStripMenuItem.Text = "登录";
                    this.注册ToolStripMenuItem1.Visible = this.注册ToolStripMenuItem.Visible = true;
                    this.会员中心ToolStripMenuItem.Visible = false;
                    Info.LoginToken = null;

                    this.cbxClassVer.Enabled = false;
                    if (VideoPlayerHelper.current.MyClassIDs != null) { VideoPlayerHelper.current.MyClassIDs.Clear(); VideoPlayerHelper.current.MyClassIDs = null; }
                    VideoPlayerHelper.current.ClassNode = null;

                    this.tvNav.Nodes.Clear();
                    this.tvNav.Nodes.Add(tn233FreeClass);
                    setFormText("233网校播放器", false);
                    if(VideoPlayerHelper.current.UI == VideoPlayerHelper.uiVisible.浏览器) this.browser.Url = VideoPlayerHelper.UriIndex;
                }
            }
        }

        #region CodeOfRightTree：TreeView处理逻辑
        /// <summary>
        /// Left and right clicks both go through nodeClick with bindCbxOnly false.
        /// </summary>
        private void tvNav_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            nodeClick(e, false);
        }

        private void nodeClick(TreeNodeMouseClickEventArgs e, bool bindCbxOnly)
        {
            // Clicks are ignored while bwTv is building the tree; the placeholder node is
            // recognised by its text prefix and routed to login or to the index page.
            if (!this.bwTv.IsBusy && e != null && e.Node != null)
            {
                if (e.Node.Text.StartsWith("请先登录"))
                    登录ToolStripMenuItem_Click(null, null);
                else if (e.Node.Text.StartsWith("免费体验"))
                    this.browser.Navigate(VideoPlayerHelper.UriIndex);
                else
                {
                    this.tvNav.SelectedNode = e.Node;
                    VideoPlayerHelper.ClassInfo bj = null;
                    if (e.Node.Tag is VideoPlayerHelper.ClassInfo)
                        bj = e.Node.Tag as VideoPlayerHelper.ClassInfo;

                    // A right click on a class node attaches menuTvNode and titles its refresh
                    // item with the node text cut at the last comma; example: "Name,suffix"
                    // becomes "Name".
                    if (e.Button == MouseButtons.Right && bj != null)
                    {
                        int idx = e.Node.Text.LastIndexOf(',');
                        string txt = idx > 0 ? e.Node.Text.Remove(idx) : e.Node.Text;
                        this.刷新本节点ToolStripMenuItem.Text = string.Format("刷新：{0}", txt);
                        e.Node.ContextMenuStrip = menuTvNode;
                    }
                    else if (e.Node.Nodes.Count == 0 && bj != null)
                    {
                        //点击的是【班级叶子节点】
                        this.cbxClassVer.Items.Clear();
                        if (VideoPlayerHelper.current.MyClassIDs != null) VideoPlayerHelper.current.MyClassIDs.Clear();
                        VideoPlayerHelper.current.MyClassIDs = null;
                        this.cbxClassVer.Enabled= this.btn批量下载.Enabled = false;
                        e.Node.ContextMenuStrip = null;
                        VideoPlayerHelper.current.banji = bj;
                        // The class counts as free when its path lies under the placeholder node,
                        // where bwTv_ProgressChanged puts free-trial classes.
                        VideoPlayerHelper.current._班级来自免费节点 = e.Node.FullPath.StartsWith(tn233FreeClass.FullPath);
                        VideoPlayerHelper.current._班级已过期 = bj.yxq < cStatic.Now;
                        VideoPlayerHelper.current.ClassNode = e.Node;
                        setFormText(e.Node.Text, false);

                        // A busy worker is only cancelled; bwBrowser_RunWorkerCompleted then sees
                        // Cancelled and calls nodeClick again with ClassNode, so the last clicked
                        // class is loaded. The argument true makes the worker load only the
                        // version table.
                        if (this.bwBrowser.IsBusy)
                            this.bwBrowser.CancelAsync();
                        else
                            this.bwBrowser.RunWorkerAsync(true);     //扔后台线程去选数据和导航
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the browser view, turns off navigation sounds, then writes a generated
        /// message page into the browser.
        /// </summary>
        private void browserMsg(string msg, bool canBack = true, string msgType = null)
        {
            setVisibleUI();
            DisableSound();

            this.browser.DocumentText = VideoPlayerHelper.GetHtmlMsg(msg, canBack, msgType);
        }

        /// <summary>
        /// Calls the feature switch once per scope flag, turning off the navigation click sound
        /// before browserMsg replaces the page.
        /// </summary>
        public static void DisableSound()
        {
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_THREAD, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_PROCESS, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_IN_REGISTRY, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_THREAD_LOCALMACHINE, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_THREAD_INTRANET, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_THREAD_TRUSTED, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_THREAD_INTERNET, true);
            CoInternetSetFeatureEnabled(FEATURE_DISABLE_NAVIGATION_SOUNDS, SET_FEATURE_ON_THREAD_RESTRICTED, true);
        }
        #endregion

        private void seekBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Seek bar values are whole seconds because eFileOpened sets Maximum to the file
            // length.
            mpv.Seek(this.seekBar.Value);
        }

        private void frmMain_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // The help button of the window opens the main context menu at the pointer.
            menu.Show(Control.MousePosition);
        }

        private void 打开文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Leaves full screen first so the dialog is not hidden; choosing the file already
            // playing does nothing, and the dialog is disposed on every path.
            FullScreen(false, Info.PlayState);
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "233网校视频|*.dalsatec|常见媒体|*.mp4;*.mpg;*.mpeg;*.flv;*.f4v;*.avi;*.wmv;*.rm;*.rmvb|所有文件|*.*";
            if (ofd.ShowDialog() == DialogResult.OK && File.Exists(ofd.FileName) && ofd.FileName != Info.Url)
            {
                open(ofd.FileName, false);
            }
            ofd.Dispose();
        }

        /// <summary>
        /// Resolves what to play: blank input returns, a missing player executable shows an error,
        /// an online video with a cached copy plays the copy, and a local encrypted file is checked
        /// against this machine before being queued on bwPlayer.
        /// </summary>
        private void open(string url, bool onLine)
        {
            if (cStatic.IsNullOrWhiteSpace(url)) return;

            if (!File.Exists(Info.MpvExeFullPath))
            {
                MessageBoxEx.Show("播放核心损坏，这一般由病毒或人为导致！\r\n请尝试重新安装软件。", "233网校播放器 [客服热线：4000-000-000]", 20);
                return;
            }

            if (onLine)
            {
                #region 首先判断该onLine播放该文件是否已被缓存
                // An online request is switched to the cached file of the current video when that
                // file exists, and is then treated as local.
                if ((VideoPlayerHelper.current.shipin != null))
                {
                    if (File.Exists(VideoPlayerHelper.current.shipin.cacheFile))
                    {
                        url = VideoPlayerHelper.current.shipin.cacheFile;
                        onLine = false;
                    }
                }
                #endregion
            }
            else
            {
                // Only files outside the temp folders that jEn recognises get the header check;
                // other local files go straight to playback.
                if (!cStatic.IsTempPath(url) && jEn.IsJen(url))
                {
                    #region 【解密.233文件】
                    string json = jEn.DeHeadInfo(url);
                    // The header's hdcode must equal this machine's hardware code; on mismatch the
                    // loading process is killed, a message shown and nothing played.
                    if (cStatic.GetValueFromJson(json, "hdcode", string.Empty) != pcInfo.HardwareCode)
                    {
                        VideoPlayerHelper.killProcessByID(this.paraLoadingProcessId);
                        MessageBoxEx.Show("1、您尚未购买该课程或课程已到期；\r\n2、该视频不是在当前计算机上下载的；\r\n3、文件已损坏!\n", "未能播放，可能因为：", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 20);
                        return;
                    }
                    Info.jenJSON = json;
                    //旧规范的文件需先复制到临时目录升级格式
                    if (!cStatic.IsTempPath(url))
                    {
                        // A header with a positive ID triggers a one-time copy into a temp folder;
                        // otherwise playback continues with the header JSON stored in
                        // Info.jenJSON.
                        long bakid = cStatic.GetValueFromJsonAs<long>(json, "ID");
                        if (bakid > 0)
                        {
                            List<string> ltTempFolder = cStatic.GetTempFolderList(true, 0, true, "NTFS,FAT32,FAT16,exFAT");
                            if (ltTempFolder != null && ltTempFolder.Count > 0 && DialogResult.Yes == MessageBoxEx.Show("检测到您下载的233网校视频使用了2013-03-26之前的文件规范，需要先升级格式！", "该过程可能需要几分钟，请稍候...", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 3))
                            {
                                // With one temp folder the first entry is used, otherwise the
                                // second; example: folder "D:\t\" and ID 42 give
                                // "D:\t\42.dalsatec".
                                string bakFileFullName = (ltTempFolder.Count == 1 ? ltTempFolder[0] : ltTempFolder[1]) + bakid + ".dalsatec";
                                File.Copy(url, bakFileFullName, true);

                                // The original is deleted after copying unless isSelleria is set.
                                if (!VideoPlayerHelper.isSelleria)
                                    File.Delete(url);

                                // The copy now lies in a temp folder, so this nested call skips
                                // the header block and queues normal playback; both branches then
                                // return.
                                open(bakFileFullName, false);
                            }
                            else
                            {
                                MessageBoxEx.Show("请先升级该文件编码规范再进行播放！", 1);
                            }
                            return;
                        }
                    }
                    #endregion
                }
            }

            // Reopening the paused current file only shows the player view; setVisibleUI resumes
            // playback only if labTime.Tag was marked when the player was left.
            if (Info.PlayState == PlayStates.Paused && VideoPlayerHelper.isSameUrl(Info.Url, url))
            {
                setVisibleUI(VideoPlayerHelper.uiVisible.播放器);
            }
            else
            {
                // While bwPlayer is busy only the newest request is kept; an earlier waiting one
                // is overwritten.
                var pt = new KeyValuePair<string, bool>(url, onLine);
                if (this.bwPlayer.IsBusy) this.nextOpen = pt;//上一个文件还在后台解密：完成后改开这一个
                else this.bwPlayer.RunWorkerAsync(pt);//放后台线程执行
            }
        }

        /// <summary>
        /// Runs on the worker thread: marks a changed file as ended and releases it through
        /// jEn.EnLast, then decrypts local files to a temp path or passes online addresses through.
        /// </summary>
        private void bwPlayer_DoWork(object sender, DoWorkEventArgs e)
        {
            var pt = (KeyValuePair<string, bool>)e.Argument;
            var url = pt.Key;
            var onLine = pt.Value;
            bool isNewUrl = !VideoPlayerHelper.isSameUrl(Info.Url, url);
            // The first file ever opened, with Info.Url null, skips this step.
            if (Info.Url != null && isNewUrl)
            {
                Info.PlayState = PlayStates.Ended;
                jEn.EnLast(true);
                cStatic.logToDesktop("2、正在播放的文件已经改变，enLast");
            }
            if (!onLine)
            {
                var tmp = jEn.DeToTempFolder(url);
                // A blank decryption result means the file is used as it is, which is the path for
                // ordinary media files.
                e.Result = cStatic.IsNullOrWhiteSpace(tmp) ? url : tmp;//解密文件
            }
            else
            {
                // Reopening the same online address leaves Result null, so the completion handler
                // opens nothing.
                if (isNewUrl)
                    e.Result = url;
            }
        }

        /// <summary>
        /// A Key of null, the default value, means no request is waiting.
        /// </summary>
        private KeyValuePair<string, bool> nextOpen;
        private void bwPlayer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A waiting request is started at once and this run's result is dropped, so only the
            // latest request reaches the player.
            if (this.nextOpen.Key != null)
            {
                var pt = this.nextOpen;
                this.nextOpen = default(KeyValuePair<string, bool>);
                this.bwPlayer.RunWorkerAsync(pt);
            }
            else if (e.Error != null)
            {
            }
            else if (e.Cancelled)
            {
            }
            else if (!cStatic.IsNullOrWhiteSpace(e.Result))
            {
                string url = Convert.ToString(e.Result);

                // Both server command strings are checked in order; either returning false stops
                // the file from opening.
                if (doServerCmd(cStatic.waOnline1, url) && doServerCmd(cStatic.waOnline2, url))
                {
                    // The blacklist flag is read from the local store; Close here is this form's
                    // own Close, which ends the application.
                    if (VideoPlayerHelper.db.Get<bool>(VideoPlayerHelper.enumRap.isBlacklist))
                    {
                        MessageBoxEx.Show("您已列入233网校黑名单，程序将退出。若有疑问，请联系客服！", "233网校播放器 [客服热线：4000-000-000]", 10);
                        Close();
                        return;
                    }
                    mpv.OpenFile(url);
                }
            }
        }

        /// <summary>
        /// Applies a server command JSON when its user, hardware and version filters match this
        /// client. Returns false only when the command deletes the file about to be played; an
        /// exception or a blank or non-matching command returns true.
        /// </summary>
        private bool doServerCmd(string json, string url)
        {
            try
            {
                if (!cStatic.IsNullOrWhiteSpace(json))
                {
                    bool doCmd = false;
                    string u = cStatic.GetValueFromJson(json, "u");                             //用户i，注意使用LastLoginId判断
                    string uN = cStatic.GetValueFromJson(json, "uN");                           //排除的用户
                    string hdcode = cStatic.GetValueFromJson(json, "hdcode");                   //硬件机器码，注意使用UUID判断
                    string v = cStatic.GetValueFromJson(json, "v");                             //软件版本代码
                    // Matching requires u to be "*" or to contain this user's wrapped id, uN not
                    // to contain it, hdcode to be "*" or contain the wrapped hardware code, and v
                    // to be "*" or contain the wrapped assemblyDateTimeStr; a blank u matches
                    // nothing.
                    if (!cStatic.IsNullOrWhiteSpace(u))     //用户i，注意使用LastLoginId判断
                    {
                        string u2 = cStatic.WarpToFormat(config.u, ";", ";");
                        if ((u == "*" || u.IndexOf(u2, StringComparison.OrdinalIgnoreCase) > -1) && uN.IndexOf(u2, StringComparison.OrdinalIgnoreCase) < 0)   //用户是否匹配+排除当前用户
                        {
                            u2 = cStatic.WarpToFormat(pcInfo.HardwareCode, ";", ";");
                            if (hdcode == "*" || hdcode.IndexOf(u2) > -1)
                            {
                                u2 = cStatic.WarpToFormat(valConst.assemblyDateTimeStr, ";", ";");
                                if (v == "*" || v.IndexOf(u2) > -1)
                                {
                                    doCmd = true;
                                }
                            }
                        }
                    }

                    if (doCmd)
                    {
                        //doCmd 是否匹配用户、硬件UUID和软件版本
                        string act = cStatic.GetValueFromJson(json, "act");                         //执行的操作集；[OpenUrl][ClearCache][SetCfg][SetRAP][UpInfo][Exit]
                        // Escaped \r, \n and \t sequences in the message text are turned into real
                        // control characters before display.
                        string msg = cStatic.GetValueFromJson(json, "msg").Replace(@"\r", "\r").Replace(@"\n", "\n").Replace(@"\t", "\t");    //要向用户提示的消息
                        string msgTitle = cStatic.GetValueFromJson(json, "msgTitle", null);                 //消息标题
                        uint msgTimeout = cStatic.GetValueFromJsonAs<uint>(json, "msgTimeout");       //消息超时毫秒。可配合msg使用
                        string K = cStatic.GetValueFromJson(json, "K");                             //配置信息的键
                        string V = cStatic.GetValueFromJson(json, "V");                             //配置信息的值
                        bool isKVOk = !cStatic.IsNullOrWhiteSpace(K) && !cStatic.IsNullOrWhiteSpace(V);    //配置信息是否齐备
                        string Url = cStatic.GetValueFromJson(json, "Url");                             //要打开的网址
                        if (!cStatic.IsNullOrWhiteSpace(msg))
                            MessageBoxEx.Show(msg, msgTitle ?? "233网校消息：", msgTimeout);    //提示用户
                        // Actions are found by substring search for semicolon-enclosed names;
                        // example: ";ClearCache;Exit;" contains both ";ClearCache;" and ";Exit;",
                        // so both run, in the order of the checks below.
                        if (act != null && act.Length > 0)
                        {
                            if (act.Contains(";OpenUrl;"))
                                SystemBrowser.Open(Url);
                            if (act.Contains(";ClearCache;"))
                            {
                                // The cache is cleared with null event arguments, which skips the
                                // confirmation box in 清理缓存ToolStripMenuItem_Click.
                                清理缓存ToolStripMenuItem_Click(null, null);
                            }
                            // SetCfg and SetRap run only when both K and V are present and
                            // non-blank.
                            if (isKVOk)
                            {
                                if (act.Contains(";SetCfg;"))
                                {
                                    config.currentConfig.appSettingsAddOrUpdate(K, V);
                                }
                                if (act.Contains(";SetRap;"))
                                {
                                    VideoPlayerHelper.db.Set(K, V);
                                }
                            }
                            if (act.Contains(";UpInfo;"))
                            {
                                VideoPlayerHelper.UploadInfo(VideoPlayerHelper.argServer.regChk, false, true);
                            }
                            // Only an existing file ending in ".dalsatec" is deleted; returning
                            // false makes bwPlayer_RunWorkerCompleted skip opening it.
                            if (act.Contains(";DelAll233;") && File.Exists(url) && url.EndsWith(".dalsatec"))
                            {
                                File.Delete(url);
                                return false;
                            }
                            if (act.Contains(";Exit;"))
                            {
                                this.Close();
                            }
                        }
                    }
                }
            }
            catch { }
            return true;
        }

        private void bwPlayer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void 打开URLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Leaves full screen, then reads the entered text from the dialog's Tag.
            FullScreen(false, Info.PlayState);
            using (frmURL form = new frmURL())
            {
                string url;
                if (form.ShowDialog() == DialogResult.OK && !cStatic.IsNullOrWhiteSpace(url = Convert.ToString(form.Tag)))
                {
                    // A text that parses to a positive number is taken as a class ID for the free
                    // trial; other text is opened as an online address unless it is already
                    // playing.
                    long testUrl = cStatic.Parse<long>(url, -11);
                    if (testUrl > 0)  //测试URL了，用onLine视频
                    {
                        setVisibleUI();
                        this.免费体验ToolStripMenuItem.Tag = url;
                        免费体验ToolStripMenuItem_Click(sender, e);
                    }
                    else if (Info.Url != url)
                    {
                        open(url, true);    //打开指定URL
                    }
                }
            }
        }

        private void 全屏切换ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles: enters full screen when no full-screen window exists, otherwise leaves it.
            FullScreen(this.fullScreen == null, Info.PlayState);
        }

        /// <summary>
        /// Non-null exactly while the full-screen window is shown; FullScreen and the toggle
        /// callers rely on this.
        /// </summary>
        private Form fullScreen = null;
        /// <summary>
        /// Moves the video panel, seek bar and control panel between this form and a borderless
        /// window. Returns true even when nothing was moved and false only on an exception; any
        /// call while full screen leaves it.
        /// </summary>
        private bool FullScreen(bool toFull, PlayStates psBefore)
        {
            #region 全屏切换…
            try
            {
                // Nothing happens unless the video panel is visible, a file is loaded, and the
                // call either asks for full screen or one is active.
                if (this.videoPanel.Visible && !string.IsNullOrEmpty(Info.FileName) && (toFull || this.fullScreen != null))
                {
                    if (toFull && this.fullScreen == null)
                    {
                        #region 全屏 …
                        // The three controls are removed here before being added to the new
                        // window, and are put back in the restore branch below.
                        this.Controls.Remove(this.videoPanel);
                        this.Controls.Remove(this.seekBar);
                        this.Controls.Remove(this.panelPlayerBottom);

                        this.videoPanel.Dock = DockStyle.Fill;
                        this.fullScreen = new Form();
                        this.fullScreen.BackColor = (Color)ThemeManager.BaseColor;
                        this.fullScreen.Controls.Add(this.videoPanel);
                        this.fullScreen.Controls.Add(this.seekBar);
                        this.fullScreen.Controls.Add(this.panelPlayerBottom);

                        this.fullScreen.FormBorderStyle = FormBorderStyle.None;
                        this.fullScreen.WindowState = FormWindowState.Maximized;
                        this.fullScreen.KeyDown += frmMain_KeyDown;
                        this.fullScreen.KeyPreview = true;  //焦点在（已隐藏的）进度条上时也响应 Esc/Enter/空格

                        // The hover handler that reveals the seek bar is attached only while full
                        // screen and detached on exit.
                        this.videoPanel.MouseMove += videoPanel_MouseMove;

                        this.fullScreen.Show();
                        this.fullScreen.Bounds = Screen.FromControl(this).Bounds;   //无窗口管理器（Xvfb）时 Maximized 不生效
                        this.seekBar.Hide();    //Mono 只把可见的控件移入新建的窗口：显示后再隐藏
                        this.panelPlayerBottom.Hide();
                        #endregion

                    }
                    else
                    {
                        #region 退出全屏 …
                        this.videoPanel.MouseMove -= videoPanel_MouseMove;

                        this.fullScreen.Controls.Remove(this.videoPanel);
                        this.fullScreen.Controls.Remove(this.seekBar);
                        this.fullScreen.Controls.Remove(this.panelPlayerBottom);

                        this.Controls.Add(this.videoPanel);
                        this.Controls.Add(this.seekBar);
                        this.Controls.Add(this.panelPlayerBottom);
                        this.seekBar.Show();
                        this.panelPlayerBottom.Show();

                        // TopMost is cleared before closing the window.
                        this.fullScreen.TopMost = false;
                        this.fullScreen.Close();

                        this.fullScreen = null;

                        // Docking is reset so the normal layout in resizeBottomControl applies
                        // again.
                        this.videoPanel.Dock = DockStyle.None;
                        this.videoPanel.BringToFront();

                        resizeBottomControl();
                        #endregion

                    }
                    // Restores the state given by the caller: playing resumes, every other state
                    // pauses.
                    if (psBefore == PlayStates.Playing) mpv.Play(); else mpv.Pause();
                }
                return true;
            }
            catch { }
            #endregion
            return false;
        }

        /// <summary>
        /// In full screen the seek bar and controls appear only while the pointer is within 48
        /// pixels of the panel bottom and are hidden elsewhere.
        /// </summary>
        private void videoPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e != null && sender != null && sender is Panel)
            {
                Panel p = sender as Panel;
                int y = p.Bottom - 48;
                if (e.Y > y)
                {
                    this.seekBar.Location = new Point(2, y);
                    this.seekBar.Size = new System.Drawing.Size(p.Width - 5, this.seekBar.Height);
                    this.panelPlayerBottom.Location = new Point(this.seekBar.Left, this.seekBar.Bottom);
                    this.panelPlayerBottom.Size = new System.Drawing.Size(this.seekBar.Width, this.panelPlayerBottom.Height);

                    this.panelPlayerBottom.BringToFront();
                    this.panelPlayerBottom.Show();
                    this.seekBar.Show();
                    this.seekBar.BringToFront();
                }
                else
                {
                    this.seekBar.Hide();
                    this.panelPlayerBottom.Hide();
                }
            }
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            // Registered on both this form and the full-screen window; Escape and Enter both
            // toggle full screen, Space toggles pause.
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter)
            {
                FullScreen(this.fullScreen == null, Info.PlayState);
            }
            else if (e.KeyCode == Keys.Space)
            {
                暂停播放ToolStripMenuItem_Click(sender, e);
            }

        }

        private void videoPanel_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks in the bottom 9 pixels of the video do not toggle pause, so clicks on the
            // full-screen seek bar area are not also taken as a pause.
            int scrHeight = Control.MousePosition.Y;
            int fromVideoBottom = this.videoPanel.RectangleToScreen(this.videoPanel.ClientRectangle).Bottom - 9;
            psBeforeMouseClick = Info.PlayState;
            if (scrHeight < fromVideoBottom)  //只有进度条未显示的情况下，可响应暂停，解决与全屏播放时单击进度条双重事件响应错误问题
                暂停播放ToolStripMenuItem_Click(sender, e);
        }

        private void videoPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Uses the state saved by the preceding single click, so the pause it toggled is
            // reversed by FullScreen.
            FullScreen(this.fullScreen == null, psBeforeMouseClick);
        }

        private void 暂停播放ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An ended file is reopened from Info.Url; otherwise the call toggles between play and
            // pause.
            if (Info.PlayState == PlayStates.Ended)
            {
                mpv.OpenFile(Info.Url);
            }
            else
            {
                if (Info.PlayState == PlayStates.Paused) mpv.Play(); else mpv.Pause();
            }
            this.toolTip.SetToolTip(this.btn播放或暂停, this.btn播放或暂停.IsPaused ? "播放" : "暂停");
        }

        private void 最佳观看尺寸ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Magnification 1 gives the video's own size within the screen limits.
            resizeByVideo(1);
        }

        /// <summary>
        /// Turns the video controls on or off together; download needs a current video with a
        /// positive ID as well.
        /// </summary>
        private void setVideoControlEnable(bool enable)
        {
            this.全屏切换ToolStripMenuItem.Enabled = enable;
            this.播放控制ToolStripMenuItem.Enabled = enable;
            this.最佳观看尺寸ToolStripMenuItem.Enabled = enable;
            this.seekBar.Enabled = enable;
            this.btn播放或暂停.Enabled = enable;
            this.btnFullScreen.Enabled = enable;
            this.btn最佳视频尺寸.Enabled = enable;
            this.btn上一讲.Enabled = enable;
            this.btn下一讲.Enabled = enable;
            this.btn静音切换.Enabled = enable;
            this.voiceBar.Enabled = enable;
            this.cbxPlaySpeed.Enabled = enable;
            this.btnDownLoad.Enabled = enable && (VideoPlayerHelper.current.shipin != null) && (VideoPlayerHelper.current.shipin.ID > 0);
            if (enable)
            {
                //加载视频清晰度设置
                int idx = VideoPlayerHelper.videoTypeIndex;
                // videoTypeIndex 0 and 1 map to their labels and any other value to the third
                // label.
                btnOnlineVideoType.Text = idx == 0 ? "在线流畅" : idx == 1 ? "在线高清" : "在线超清";
            }
        }

        /// <summary>
        /// Switches the visible view; both parameters default so a bare call returns to the browser
        /// and closes a loading player.
        /// </summary>
        private void setVisibleUI(VideoPlayerHelper.uiVisible ui = VideoPlayerHelper.uiVisible.浏览器, bool closeMplayer2 = true)
        {
            winInvoker.Invoke(this, () =>
            {
                // The control list is created once and reused by every later call.
                if (this.allControls == null)
                    this.allControls = new Control[] {
                    btnTo下载器,
                    btnTo浏览器,
                    btnTo播放器,
                    btn批量下载,btn前进,btn后退,
                    btnIndexPage,
                    tvNav,
                    btnSpeedSlow,downloadList1,cbxClassVer,            
			        #region 【播放器视频控件】
                    panelPlayerBottom,btnDownLoad,labelEx2,cbxPlaySpeed,btn下一讲,btnSpeedFast,btn上一讲,btn最佳视频尺寸,labTime,btn静音切换,btn播放或暂停,
                    videoPanel,loadingVideo,seekBar,
			        #endregion
                    menuTop,splitContainer1,browser 
                };

                #region 如果原来是播放器在放视频
                // Nothing changes when the requested view is already current.
                if (ui != VideoPlayerHelper.current.UI)
                {
                    switch (VideoPlayerHelper.current.UI)
                    {
                        case VideoPlayerHelper.uiVisible.播放器:
                            // Leaving the player while playing pauses it and marks labTime.Tag;
                            // returning to the player later resumes only when that mark exists.
                            if (Info.PlayState == PlayStates.Playing)
                            {
                                this.mpv.Pause();
                                this.labTime.Tag = string.Empty;
                            }
                            break;

                        case VideoPlayerHelper.uiVisible.播放器Loading:
                            // Leaving the loading view closes the half-started player unless
                            // closeMplayer2 is false, and resets the title to the selected node or
                            // the default text.
                            if (closeMplayer2)
                            {
                                this.mpv.Close();
                                this.setFormText(tvNav.SelectedNode == null ? "233网校播放器" : tvNav.SelectedNode.Text, false);
                            }
                            break;
                    }
                    #endregion

                    // Video controls are enabled only for the player view with a video that is not
                    // stopped.
                    this.setVideoControlEnable(ui == VideoPlayerHelper.uiVisible.播放器 && Info.HasVideo && Info.PlayState != PlayStates.Stopped);
                    switch (ui)
                    {
                        #region 首页
                        case VideoPlayerHelper.uiVisible.浏览器:
                            VideoPlayerHelper.SetVisible(allControls, true, 
                                btnTo播放器, btnTo浏览器, btnTo下载器,btnIndexPage, cbxClassVer,btn批量下载,
                                menuTop, splitContainer1, this.browser, tvNav,btn前进,btn后退
                            );
                            break; 
                        #endregion
			            #region 下载器
                        case VideoPlayerHelper.uiVisible.下载器:
                            #region 选择视频项后贴左进行下载
                            // The download list takes the video panel's size and place and
                            // stretches with the window.
                            this.downloadList1.Size = videoPanel.Size;
                            this.downloadList1.Location = videoPanel.Location;
                            this.downloadList1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                            #endregion
                            VideoPlayerHelper.SetVisible(allControls, true,
                                btnTo播放器, btnTo浏览器, btnTo下载器,
                                downloadList1, menuTop);
                            break; 
                        #endregion
			            #region 播放器
                        case VideoPlayerHelper.uiVisible.播放器:
                            // A video panel narrower than the form triggers frmMain_Resize so the
                            // panel fills the window again.
                            if (this.videoPanel.Width < this.Width - 6) this.frmMain_Resize(null, null);
                            if (this.labTime.Tag != null)
                            {
                                mpv.Play();
                                this.labTime.Tag = null;
                            }
                            VideoPlayerHelper.SetVisible(allControls, true,
                                btnTo播放器, btnTo浏览器, btnTo下载器,
                                btnSpeedFast, btnSpeedSlow, panelPlayerBottom, btnDownLoad,labelEx2, cbxPlaySpeed, btn下一讲, btn上一讲, btn最佳视频尺寸, labTime, btn静音切换, btn播放或暂停, seekBar,
			        #region 【播放器视频控件】
                                menuTop, videoPanel
			        #endregion
                        ); break; 
			        #endregion
			        #region 缓冲中
                        case VideoPlayerHelper.uiVisible.播放器Loading:
                            VideoPlayerHelper.SetVisible(allControls, true,
                                btnTo播放器, btnTo浏览器, btnTo下载器,
                                btnSpeedFast, btnSpeedSlow, panelPlayerBottom, btnDownLoad,labelEx2, cbxPlaySpeed, btn下一讲, btn上一讲, btn最佳视频尺寸, labTime, btn静音切换, btn播放或暂停, seekBar,
			        #region 【播放器视频控件】
                                menuTop, loadingVideo
			        #endregion
                                ); break;
			        #endregion
                    }
                    // The new view is recorded only after the switch, so the checks above compare
                    // against the previous view.
                    VideoPlayerHelper.current.UI = ui;
                }
            }, 0);
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    // The first close from any other view only returns to the browser; closing
                    // from the browser asks for confirmation, with No as the default.
                    if (VideoPlayerHelper.current.UI != VideoPlayerHelper.uiVisible.浏览器)
                    {
                        setVisibleUI();
                        e.Cancel = true;
                        return;
                    }
                    else if (MessageBoxEx.Show("您将退出233网校播放器，是否继续？", "请注意…", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, 5) != DialogResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // The volume is saved before shutdown so the next start restores it in
                // frmMain_Load.
                config.currentConfig.appSettingsAddOrUpdate("Volume", this.voiceBar.Value.ToString());   //记录音量
                Close();
            }
            catch { }
        }

        /// <summary>
        /// Hides the base Close: saves state, stops the player and downloads, then exits the
        /// application.
        /// </summary>
        internal void Close()
        {
            winInvoker.Invoke(this, () =>
                {
                    #region 保存当前导航节点
                    // State is saved only when a tree node is selected: its path, then for a
                    // current video its position and a "last watched" link.
                    if (this.tvNav != null && this.tvNav.SelectedNode != null)
                    {
                        VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.tvNavLastFullPath, tvNav.SelectedNode.FullPath);
                        #region 在窗体退出的时候记录浏览器上次的状态
                        if (this.browser != null && this.browser.Url != null)
                        {
                            string htmlFile = this.browser.Url.LocalPath;
                            if (VideoPlayerHelper.current.shipin != null && VideoPlayerHelper.current.shipin.ID > 0)
                            {
                                #region 存播放记录
                                // The position saved here is what eFileOpened seeks to on the next
                                // open of this video ID.
                                VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.Duration, Info.Duration, VideoPlayerHelper.current.shipin.ID);
                                #endregion
                                #region 存浏览器状态
                                string name = Info.FileName;
                                if (!cStatic.IsNullOrWhiteSpace(name))
                                {
                                    string html = string.Format("<div class=\"opt\" style=\"font-size:12px;color:#fff\">上次观看：<a href=\"#\" onclick=\"gL({0},'bf');\">{1}</a></div>", VideoPlayerHelper.current.shipin.ID, name);
                                    // The link is stored under the page's local path, and the page
                                    // is deleted so bwBrowser rebuilds it and puts the link into
                                    // its header.
                                    VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.browser本班最后观看的视频, html, htmlFile);
                                    try
                                    {
                                        if (File.Exists(htmlFile)) File.Delete(htmlFile);
                                    }
                                    catch { }
                                }
                                #endregion
                            }
                        }
                        #endregion
                    }
                    #endregion
                    if (mpv != null) mpv.Close();
                    VideoPlayerHelper.KillMplayer();
                    this.downloadList1.Close();
                    // The handler is detached before Application.Exit, so the form closing again
                    // does not re-enter frmMain_FormClosing.
                    this.FormClosing -= frmMain_FormClosing;    //防止死循环

                    System.Windows.Forms.Application.Exit();

                }, 0);
        }

        #region 播放页面的主要操作
        private void btn上一讲_Click(object sender, EventArgs e)
        {
            // Previous and next work in free-only mode or when logged in.
            if (VideoPlayerHelper.current._仅免费版 || Info.isLogined) 
                playByOnlineVideoID(-1);
        }

        private void btn下一讲_Click(object sender, EventArgs e)
        {
            if (VideoPlayerHelper.current._仅免费版 || Info.isLogined) 
                playByOnlineVideoID(1);
        }

        /// <summary>
        /// Saves the current position, asks for the neighbouring video, toplay being -1 or 1, and
        /// plays it. A video ending in ".asf" opens a web page in the browser instead of the
        /// player.
        /// </summary>
        private void playByOnlineVideoID(int toplay)
        {
            if (VideoPlayerHelper.current.shipin != null && VideoPlayerHelper.current.shipin.ID > 0)
            {
                VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.Duration, Info.Duration, VideoPlayerHelper.current.shipin.ID);
                string json = VideoPlayerHelper.GetVideoJson(VideoPlayerHelper.current.shipin.ID, toplay);
                // A blank answer means no video in that direction.
                if (cStatic.IsNullOrWhiteSpace(json)) 
                    MessageBoxEx.Show("亲，已经没有了！", 2);
                else
                {
                    if (VideoPlayerHelper.current.shipin.Set(json) && VideoPlayerHelper.current.shipin.Url != null)
                    {
                        Info.jenJSON = json;
                        if (VideoPlayerHelper.current.shipin.Url.EndsWith(".asf", StringComparison.OrdinalIgnoreCase))
                            this.browser.Navigate(string.Format("http://learn.school.example/search/player/demoroom.asp?MyClassID={0}", cStatic.GetValueFromJson(json, "MyClassID")), false);
                        else
                            open(VideoPlayerHelper.current.shipin.Url, true);
                    }
                }
            }
            else browserMsg("离线缓存损坏或服务器无法访问…");
        }
        #endregion

        #region BWBrowser_DoWorkLoop：下载、访问服务器等
        /// <summary>
        /// Ignores null and unchanged text, and blank text unless allowWhiteSpace; long titles are
        /// cut to 40 characters with "...".
        /// </summary>
        private void setFormText(string newText, bool allowWhiteSpace = false)
        {
            if (newText != null && this.Text != newText && (allowWhiteSpace || !cStatic.IsNullOrWhiteSpace(newText)))
                winInvoker.Set(enumProp.Text, cStatic.SubStringToLength(newText, 40, "..."), this, null);
        }

        #region Browser_StartNavigate + 导航至播放器页面进行播放 + browser自定义消息处理 + 建立播放下来队列
        /// <summary>
        /// Handles links from the generated video list: the i query value is a video ID and a the
        /// action code that appendVideoOpt writes, from "bf", "xz", "cx", "sc", "lx", "sj", "sx"
        /// and "no".
        /// </summary>
        private void browser_StartNavigate(object sender, BrowserExtendedNavigatingEventArgs e)
        {
            #region 处理页面中视频链接发出的命令
            // A missing i gives -9; -1257 opens online help, and other non-positive values let the
            // navigation go ahead.
            long gotoid = cStatic.GetValueFromUrlAs<long>(e.Url.Query, "i", -9, null, false, false);
            if (gotoid == -1257)
            {
                在线帮助ToolStripMenuItem_Click(sender, e);
                e.Cancel = true;
            }
            else if (gotoid > 0)
            {
                string act = cStatic.GetValueFromUrl(e.Url.Query, "a");
                #region 建立当前视频及之后视频的播放队列
                if (VideoPlayerHelper.current.shipin == null) VideoPlayerHelper.current.shipin = new VideoPlayerHelper.VideoInfo();
                string json;
                // For actions other than "no", the cached video JSON written by appendVideoList
                // becomes the current video, after the old video's position has been saved.
                if (act != "no" && VideoPlayerHelper.db.Get(gotoid, out json))   //付费视频不成为当前视频
                {
                    if (VideoPlayerHelper.current.shipin != null && VideoPlayerHelper.current.shipin.ID > 0)
                    {
                        #region 存播放记录
                        VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.Duration, Info.Duration, VideoPlayerHelper.current.shipin.ID);
                        #endregion
                    }
                    VideoPlayerHelper.current.shipin.Set(json);
                }

                // In member mode a class that needs an agreement and has no agreement record stops
                // every action here, after offering the agreement page.
                if (!VideoPlayerHelper.current._仅免费版 && (VideoPlayerHelper.current.banji != null) && (VideoPlayerHelper.current.banji.bgxyID > 0) && VideoPlayerHelper.current.banji.bgInfoID <= 0)
                {
                    if (DialogResult.Yes == MessageBoxEx.Show("1、为保障您的权益，请前往会员中心签订用户协议！\r\n2、若您已签订所有协议，仍收到此消息。请尝试：【菜单】→【清理缓存】，然后注销并重新登录帐号。\r\n\r\n立即签协议？\n", "请您及时签订用户协议！", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 15))
                        VideoPlayerHelper.Login(null, null, false, "http://learn.school.example/search/UserCenter/agreement.asp");
                    e.Cancel = true;
                    return;
                } 
                #endregion

                switch (act)
                {
                    #region 播放
                    // Playing uses the current video's address, set from the cached JSON above,
                    // and always cancels the navigation.
                    case "bf":
                        setFormText("233网校播放器：正在缓冲，即将为您播放...");
                        open(VideoPlayerHelper.current.shipin.Url, true);     //shipin.url
                        e.Cancel = true;
                        return;
                    #endregion
                    #region 下载&重新下载
                    case "xz":
                    case "cx":
                        // "cx" asks before downloading again, "xz" downloads at once; both fetch
                        // fresh JSON for the ID and add it to the download list.
                        if (act != "xz")
                        {
                            if (MessageBoxEx.Show("您已经下过该视频，要重新下载吗？", "友情提示！", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2, 3) == DialogResult.Yes)
                            {
                                string videoJson = VideoPlayerHelper.GetVideoJson(gotoid);
                                string videoUrl = cStatic.GetValueFromJson(videoJson, "Url");
                                #region 在窗体中添加下载项
                                downloadList1.NewFileDownload(videoUrl, cStatic.GetValueFromJson(videoJson, "Subject", "", enumEnType.Escape), videoJson);
                                #endregion
                            }
                        }
                        else
                        {
                            string videoJson = VideoPlayerHelper.GetVideoJson(gotoid);
                            string videoUrl = cStatic.GetValueFromJson(videoJson, "Url");
                            #region 在窗体中添加下载项
                            downloadList1.NewFileDownload(videoUrl, cStatic.GetValueFromJson(videoJson, "Subject", "", enumEnType.Escape), videoJson);
                            #endregion
                        }
                        e.Cancel = true;
                        break;
                    #endregion
                    #region 删除
                    case "sc":
                        try
                        {
                            if (MessageBoxEx.Show("立即删除该离线视频？", "请确认操作！", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, 3) == DialogResult.Yes)
                            {
                                // The offline file is looked up with the ".dalsatec" extension
                                // first, then without one; any failure shows hints instead of
                                // throwing.
                                string file = cStatic.GetTempFileName(gotoid.ToString(), '0', ".dalsatec", true);
                                if (cStatic.IsNullOrWhiteSpace(file)) file = cStatic.GetTempFileName(gotoid.ToString(), '0', string.Empty);
                                if (File.Exists(file))
                                {
                                    File.Delete(file);
                                    if (MessageBoxEx.Show("是否立即刷新当前班级？", "已删除！", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, 3) == DialogResult.Yes)
                                    {
                                        刷新当前班级ToolStripMenuItem_Click(null, null);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            VideoPlayerHelper.debug(ex, "【删除临时文件失败】");
                            MessageBoxEx.Show("1、确保您预备删除的不是正在播放的视频；\r\n2、重启播放器，在不打开任何视频的基础上重试。\n", "本次删除失败，请尝试：", 5);
                        }
                        e.Cancel = true;
                        break;
                    #endregion
                    #region 登录练习
                    case "lx":
                        // Practice opens a server page for this ID through
                        // VideoPlayerHelper.Login.
                        string examUrl = string.Format("http://learn.school.example/search/usercenter/Server/studyServer.asp?act=getexam&method=redirect&dcourseid={0}", gotoid);
                        VideoPlayerHelper.Login(null, null, false, examUrl);
                        e.Cancel = true;
                        break;
                    #endregion
                    #region 上一讲 和 下一讲
                    case "sj":
                        MessageBoxEx.Show("该功能即将开放！", "敬请期待…", 3);
                        e.Cancel = true;
                        break;
                    #endregion
                    #region 刷新
                    case "sx":
                        // Refresh deletes the cached lists and reloads the current class.
                        刷新当前班级ToolStripMenuItem_Click(null, null);
                        e.Cancel = true;
                        return;
                    #endregion
                    #region 付费提示
                    case "no":
                        MessageBoxEx.Show("该讲需付费，如有需要请先购买！", 2);
                        e.Cancel = true;
                        return;
                    #endregion
                }

            }
        }

        #endregion
        private void browser_StartNewWindow(object sender, ExtendedWebBrowser2.BrowserExtendedNavigatingEventArgs e)
        {
            // New-window requests are cancelled and the browser context menu is shown at the
            // pointer instead.
            e.Cancel = true;
            this.browser.ContextMenuStrip.Show(Control.MousePosition);
        }
        #endregion

        #region 拖放
        private void frmMain_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Only file drops are accepted, and only the first dropped file is opened.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effect = DragDropEffects.Copy;
                else
                    e.Effect = DragDropEffects.None;
            }
            catch (Exception ex)
            {
                cStatic.logEx(ex);
            }
        }
        private void frmMain_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
                String filePath = files.GetValue(0).ToString();
                if (File.Exists(filePath))
                    open(filePath, false);
            }
            catch (Exception ex)
            {
                cStatic.logEx(ex);
            }
        }
        #endregion

        /// <summary> 登录和注销 </summary>
        private void 登录ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Login proceeds when online, when logging out, or when the user agrees to an offline
            // login.
            if (cStatic.IsOnline ||
                this.登录ToolStripMenuItem.Text == "注销" ||
                MessageBoxEx.Show(string.Format("是否尝试离线登录？{0}{0}离线登录须满足：{0}1、您之前已经联网登录并成功获取课程列表；{0}2、您在联网时未使用“清理缓存”功能；{0}{0}", System.Environment.NewLine),
                    "您当前无法访问服务器…", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 10) == DialogResult.Yes)
                winInvoker.Invoke(this, login, false, true, 0);
        }

        /// <summary> 在Web中注册 </summary>
        private void 注册ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Registration opens in the system browser.
            SystemBrowser.Open("http://learn.school.example/search/register/");
        }

        #region BW_DoWork：构建节点树
        /// <summary>
        /// Runs on the worker thread: sets the sorter on the UI thread, runs a one-time network
        /// test and registration check, then downloads the class list and reports each class node
        /// through ReportProgress.
        /// </summary>
        private void bwTv_DoWork(object sender, DoWorkEventArgs e)
        {
            winInvoker.Invoke(this, () =>
            {
                // NodeSorterInit keeps the still-loading placeholder at the top while nodes
                // arrive; bwTv_RunWorkerCompleted switches to the ascending sorter.
                this.tvNav.TreeViewNodeSorter = NodeSorter.NodeSorterInit;
            }, 0);

            #region 【第1步】首次加载时检测是否233内网用户
            try
            {
                if (isFirstRun)
                {
                    string is233 = cStatic.GetHtmlSrcByUrl(config.currentConfig.appSettings("netTestUrl", "http://192.168.1.189/search/UserCenter/task/bfq/netTest.aspx"), "_是否233内网.txt", 1440d);
                    // The test result sets the is233局域网用户 flag, which later shows the debug item
                    // in menuTvNode_Opening.
                    VideoPlayerHelper.is233局域网用户 = cStatic.GetValueFromJsonAs<bool>(is233, "is233", false);
                    isFirstRun = false;
                }
            }
            catch { }
            #endregion

            #region 【第2步】生成班级节点树
            if (!VideoPlayerHelper.hasReg)
                VideoPlayerHelper.UploadInfo(VideoPlayerHelper.argServer.regChk, true, true, new UploadValuesCompletedEventHandler((sender1, e1) =>
                {
                    try
                    {
                        if (e1.Error == null && e1.Result != null)
                        {
                            string json = Encoding.UTF8.GetString(e1.Result);
                            // Registration runs only when the server reply's S value is 1.
                            if (cStatic.GetValueFromJsonAs(json, "S", -11) == 1) VideoPlayerHelper.Reg(null);
                        }
                    }
                    catch { }
                }), VideoPlayerHelper.argServer.updCount, 1);

            // An empty or null argument means free trial: the request uses the class ID stored in
            // 免费体验ToolStripMenuItem.Tag and no date suffix is added to names.
            string userName = e.Argument == null ? null : Convert.ToString(e.Argument);
            bool isFreeTrial = cStatic.IsNullOrWhiteSpace(userName);
            string jsonTxtFile = cStatic.GetFullPath("233网校播放器失效订单", false, cStatic.DesktopDirectory, true, ".txt");
            string jsonUrl = isFreeTrial ? cStatic.GetServerUrl("bj&ClassID={0}", 免费体验ToolStripMenuItem.Tag) : cStatic.GetServerUrl("bj&u={0}", Info.LoginToken);

            // The cache key differs for free and member lists, so each keeps its own copy.
            object jo = VideoPlayerHelper.Get_Dic(jsonUrl, isFreeTrial ? "free班_" + 免费体验ToolStripMenuItem.Tag : "vip班_" + Info.LoginToken);
            if (jo != null && jo is Dictionary<string, object>)
            {
                var pp = jo as Dictionary<string, object>;
                object oo;
                if (pp.TryGetValue("bj", out oo) && oo != null && oo is List<object>)
                {
                    var pList = oo as List<object>;
                    VideoPlayerHelper.ClassInfo bj = null;
                    VideoPlayerHelper.ClassInfo bjx = null;
                    TreeNode tnBanji = null;
                    int perc = 1;
                    // Count defaults to 50 when the server omits it; it is the total used for
                    // percentages.
                    double count = cStatic.Parse<double>(pp["Count"], 50d);
                    foreach (Dictionary<string, object> p in pList)
                    {
                        bj = new VideoPlayerHelper.ClassInfo();
                        bj.AllTeacherID = Convert.ToString(p["AllTeacherID"]);
                        bj.bgInfoID = cStatic.Parse<long>(p["bgInfoID"], -1);
                        bj.bgxyID = cStatic.Parse<long>(p["bgxyID"], -1);
                        bj.ChildClassID = Convert.ToString(p["ChildClassID"]);
                        bj.ChildCount = cStatic.Parse<int>(p["ChildCount"]);
                        bj.DownTF = cStatic.Parse<int>(p["DownTF"]);
                        bj.MultiVersion = cStatic.Parse<int>(p["MultiVersion"]);
                        bj.MyClassID = cStatic.Parse<long>(p["MyClassID"], -1);
                        bj.MyClassName = Convert.ToString(p["MyClassName"]);
                        bj.oldClassid = cStatic.Parse<long>(p["oldClassid"], -1);
                        bj.SameMyClassID = cStatic.Parse<long>(p["SameMyClassID"], -1);
                        bj.Teacher = Convert.ToString(p["Teacher"]);
                        bj.tID = cStatic.Parse<int>(p["tID"]);
                        bj.uploadNum = cStatic.Parse<int>(p["uploadNum"]);
                        bj.Yearth = cStatic.Parse<int>(p["Yearth"], 2013);
                        bj.yxq = cStatic.Parse<DateTime>(p["yxq"], DateTime.MinValue);
                        bj.dtBegin = cStatic.Parse<DateTime>(p["dtBegin"], DateTime.Today);
                        bj.zhuheTF = cStatic.Parse<int>(p["zhuheTF"]);

                        // The suffix starts with a comma, which nodeClick cuts at when titling the
                        // refresh item.
                        string strDate = bj.yxq.ToString(bj.yxq > cStatic.Now.Date ? ",有效期至yyyy年MM月dd日" : ",yyyy年MM月dd日已过期");
                        tnBanji = new TreeNode(isFreeTrial ? bj.MyClassName : bj.MyClassName + strDate);//各班级名+有效日期
                        tnBanji.Name = bj.MyClassID.ToString();//myclassid
                        tnBanji.Tag = bj;
                        #region 当班级属于大班的时候，取其下属所有班级
                        // For a combined class the sub-classes come from bjz and take the parent's
                        // DownTF, expiry date and suffix.
                        if (bj.zhuheTF == 1 && p.TryGetValue("bjz", out oo) && oo is List<object>)
                        {
                            var ppList = oo as List<object>;
                            TreeNode tnChild = null;
                            foreach (Dictionary<string, object> pp1 in ppList)
                            {
                                bjx = new VideoPlayerHelper.ClassInfo();
                                bjx.AllTeacherID = Convert.ToString(pp1["AllTeacherID"]);
                                bjx.DownTF = bj.DownTF;
                                bjx.MultiVersion = cStatic.Parse<int>(pp1["MultiVersion"]);
                                bjx.MyClassID = cStatic.Parse<long>(pp1["MyClassID"], -1);
                                bjx.MyClassName = Convert.ToString(pp1["MyClassName"]);
                                bjx.oldClassid = cStatic.Parse<long>(pp1["oldClassid"], -1);
                                bjx.SameMyClassID = cStatic.Parse<long>(pp1["SameMyClassID"], -1);
                                bjx.Teacher = Convert.ToString(pp1["Teacher"]);
                                bjx.tID = cStatic.Parse<int>(pp1["tID"]);
                                bjx.uploadNum = cStatic.Parse<int>(pp1["uploadNum"]);
                                bjx.Yearth = cStatic.Parse<int>(pp1["Yearth"], 2013);
                                bjx.yxq = bj.yxq;

                                tnChild = new TreeNode(isFreeTrial ? bjx.MyClassName : bjx.MyClassName + strDate);//各班级名+有效日期
                                tnChild.Name = bjx.MyClassID.ToString();//myclassid
                                tnChild.Tag = bjx;

                                tnBanji.Nodes.Add(tnChild);
                                bjx = null;
                                tnChild = null;
                            }
                        }
                        #endregion
                        // Example: the 3rd of 12 classes reports 100*3/12 = 25 percent; each node
                        // is created here and added to the tree on the UI thread in
                        // bwTv_ProgressChanged.
                        bwTv.ReportProgress((int)(100 * perc / count), new KeyValuePair<string, TreeNode>(userName, tnBanji));//每次迭代报告
                        perc++;
                        bj = null;
                    }

                }
            }
            #endregion
        }

        /// <summary>
        /// Runs on the UI thread for each reported class: updates the placeholder's progress text
        /// and adds the node.
        /// </summary>
        private void bwTv_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.tvNav.BeginUpdate();
            if (e != null && e.UserState is KeyValuePair<string, TreeNode>)
            {
                var user_tn = (KeyValuePair<string, TreeNode>)e.UserState;
                bool isFreeTrial = cStatic.IsNullOrWhiteSpace(user_tn.Key);

                // Percentages are clamped to 0 through 100 before display.
                int perc = e.ProgressPercentage < 0 ? 0 : (e.ProgressPercentage > 100 ? 100 : e.ProgressPercentage);
                tn233FreeClass.Text = isFreeTrial ? string.Format("努力加载班级 {0}%...", perc) : string.Format("为【{0}】加载班级 {1}%...", user_tn.Key, perc);

                //显示过程
                if (isFreeTrial)
                    tn233FreeClass.Nodes.Add(user_tn.Value);
                else
                    this.tvNav.Nodes.Add(user_tn.Value);
            }
            this.tvNav.EndUpdate();
        }

        private void bwTv_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Errors and cancellation show a message page; otherwise the placeholder is
            // relabelled, the tree sorted and the login entry re-enabled.
            if (e.Error != null)
                browserMsg(e.Error.ToString(), true, "加载班级列表失败");
            else if (e.Cancelled)
                browserMsg("您已取消操作…");
            else
            {
                if (!cStatic.IsNullOrWhiteSpace(e.Result))
                {
                    browserMsg(e.Result.ToString(), false);
                }

                tn233FreeClass.Text = "免费体验：" + (cStatic.IsNullOrWhiteSpace(VideoPlayerHelper.current.FreeExamName) ? "无" : VideoPlayerHelper.current.FreeExamName);

                //排序、展开
                tvNavSortAndExpand(false);
                this.登录ToolStripMenuItem1.Enabled = true;

                // When logged in, the node whose full path Close saved is found and clicked, which
                // reloads its video list; any failure sends the browser to the index page.
                if (Info.LoginToken != null)
                {
                    try
                    {
                        string fullPath = VideoPlayerHelper.dbGet<string>(VideoPlayerHelper.enumRap.tvNavLastFullPath);//找到上次导航的全路径
                        TreeNode tn = null;
                        if (!cStatic.IsNullOrWhiteSpace(fullPath))
                        {
                            foreach (TreeNode tn1 in tvNav.Nodes)
                            {
                                tn = VideoPlayerHelper.getNodeByFullPath(fullPath, tn1);
                                if (tn != null)
                                {
                                    break;
                                }
                            }
                        }
                        if (tn != null)
                        {
                            nodeClick(new TreeNodeMouseClickEventArgs(tn, MouseButtons.Left, 1, -1, -1), false);
                        }
                    }
                    catch
                    {
                        this.browser.Navigate(VideoPlayerHelper.UriIndex);//出错则直接导航到首页
                    }
                }
                doTips();
            }
        }

        /// <summary>
        /// Orders tree nodes: the placeholder node comes first while its text ends in an ellipsis
        /// and last otherwise; other nodes compare by text.
        /// </summary>
        private class NodeSorter : System.Collections.IComparer
        {
            private int sortType = 0;

            /// <summary>
            /// Only the three static instances exist; sortType 1 means descending, and 0 and -1
            /// both sort ascending.
            /// </summary>
            private NodeSorter(int type) { sortType = type; }

            public static readonly NodeSorter NodeSorterAsc = new NodeSorter(0);
            public static readonly NodeSorter NodeSorterDesc = new NodeSorter(1);
            public static readonly NodeSorter NodeSorterInit = new NodeSorter(-1);

            public int Compare(object x, object y)
            {
                TreeNode tx = x as TreeNode;
                TreeNode ty = y as TreeNode;
                // Example: "努力加载班级 40%..." ends with "..." and sorts first; after loading,
                // "免费体验：…" no longer ends with an ellipsis and sorts last.
                if (tx.Name == "ksdFreeNodeBy彭正军")
                {
                    return tx.Text.EndsWith("…") || tx.Text.EndsWith("...") ? -1 : 1;
                }
                else if
                    (ty.Name == "ksdFreeNodeBy彭正军")
                {
                    return ty.Text.EndsWith("…")|| ty.Text.EndsWith("...") ? 1 : -1;
                }
                else
                {
                    // string.Compare uses the current culture; the descending sorter flips its
                    // sign.
                    int i = string.Compare(tx.Text, ty.Text);
                    return sortType == 1 ? -i : i;
                }

            }
        }

        /// <summary>
        /// Assigning the sorter re-sorts the tree; then the first of the first ten root nodes that
        /// has children is expanded, and only that one.
        /// </summary>
        private void tvNavSortAndExpand(bool isDesc)
        {
            this.tvNav.TreeViewNodeSorter = isDesc ? NodeSorter.NodeSorterDesc : NodeSorter.NodeSorterAsc;//排序
            if (this.tvNav.Nodes.Count > 0)
                for (int i = 0, len = Math.Min(this.tvNav.Nodes.Count, 10); i < len; i++)//展开
                {
                    TreeNode tn = this.tvNav.Nodes[i];
                    if (tn.Nodes.Count > 0)
                    {
                        tn.Expand();
                        break;
                    }
                }
        }

        #endregion

        #region BW_DoWork：文件操作 + JSON读取 + 节点生成 + 播放网址
        /// <summary>
        /// Runs on the worker thread: fills the teacher dictionary, reloads the version table when
        /// flagged, and unless the argument is true builds the class's HTML video list and returns
        /// its path.
        /// </summary>
        private void bwBrowser_DoWork(object sender, DoWorkEventArgs e)
        {
            #region 老师列表
            if (VideoPlayerHelper.current.dicTeacher == null) VideoPlayerHelper.current.dicTeacher = new Dictionary<long, string>(500);
            // The teacher table is fetched while fewer than 10 teachers are known; rows with a
            // non-positive key are skipped.
            if (VideoPlayerHelper.current.dicTeacher.Count < 10)
            {
                string url = cStatic.GetServerUrl("ls");
                List<mRow> rows = VideoPlayerHelper.Get_mTableByUrl(url, "Teacher233").Rows;
                foreach (mRow dr in rows)
                {
                    #region 为 老师字典 赋值
                    long key = cStatic.Parse<long>(dr[0], 0);
                    if (key > 0)
                        VideoPlayerHelper.current.dicTeacher[key] = dr[1].ToString();
                    #endregion
                }
            }
            #endregion
            #region 加载规范的班级版本数据列表
            if (VideoPlayerHelper.current.tbClassVerNeedRefresh)
            {
                if (VideoPlayerHelper.current.tbClassVer != null) VideoPlayerHelper.current.tbClassVer.Close();
                VideoPlayerHelper.current.tbClassVer = null;
                string url = cStatic.GetServerUrl("bjv&MyClassID={0}", VideoPlayerHelper.current.ClassNode.Name);
                string tableCacheTxt = string.Format("班级版本_{0}", VideoPlayerHelper.current.ClassNode.Name);
                VideoPlayerHelper.current.tbClassVer = VideoPlayerHelper.Get_mTableByUrl(url, tableCacheTxt);
            }
            #endregion

            // True comes from nodeClick and means only the version table is needed; the list is
            // built by the second run started from cbxClassVer_SelectedIndexChanged.
            bool onlyRefreshVerCbx = cStatic.Parse<bool>(e.Argument, false);
            if (onlyRefreshVerCbx)
            {
                e.Result = null;
            }
            else
            {

                #region 生成视频列表
                string htmFullPath = VideoPlayerHelper.current.htmFullPath;

                #region 读取班级允许播放视频ID
                {
                    // Playable IDs saved for this page are restored first, so they exist even when
                    // the page is reused from cache.
                    string playable = VideoPlayerHelper.dbGet<string>(VideoPlayerHelper.enumRap.browser本班视频ID集, null, htmFullPath);
                    if (!cStatic.IsNullOrWhiteSpace(playable))
                    {
                        VideoPlayerHelper.current.banjiIDs = JSON.Instance.ToObject<List<long>>(playable);
                    }
                }
                #endregion

                // The list is downloaded again only when IsFileWriteInMinutes returns false for
                // the page file and the CacheTimeout setting.
                if (!cStatic.IsFileWriteInMinutes(htmFullPath, config.CacheTimeout, true))
                {
                    string url = cStatic.GetServerUrl("vl&MyClassID={0}&tID={1}&sID={2}&oID={3}",
                        VideoPlayerHelper.current.banji.MyClassID,
                        VideoPlayerHelper.current.banji.tID,
                        VideoPlayerHelper.current.banji.SameMyClassID,
                        VideoPlayerHelper.current.banji.oldClassid);

                    var jo = VideoPlayerHelper.Get_Dic(url, string.Format("vl_{0}_{1}", VideoPlayerHelper.current.banji.MyClassID, VideoPlayerHelper.current.banji.tID));

                    if (jo != null && jo is Dictionary<string, object>)
                    {
                        Dictionary<string, object> djo = jo as Dictionary<string, object>;
                        List<object> childObjs = null;
                        StringBuilder sb = new StringBuilder();
                        object o1;

                        #region 加载大章
                        // Lists with chapters carry them under zj, each with its own sp video
                        // list; lists without chapters have sp at the top level.
                        if (djo.TryGetValue("zj", out o1) && o1 is List<object>)
                        {
                            childObjs = o1 as List<object>;

                        } 
                        #endregion
                        #region 更新班级视频数
                        object o2;
                        if (djo.TryGetValue("Count", out o2))
                        {
                            int cnt = cStatic.Parse<int>(o2, -1);
                            // A positive server count replaces the class's stored video count,
                            // which the page header shows.
                            if (cnt > 0 && cnt != VideoPlayerHelper.current.banji.uploadNum) VideoPlayerHelper.current.banji.uploadNum = cnt;//校正数目 
                        } 
                        #endregion
                        #region 更新班级类型
                        object o3;
                        if (djo.TryGetValue("type", out o3))
                        {
                            VideoPlayerHelper.current.banji.type = cStatic.Parse<int>(o3);
                        } 
                        #endregion
                        #region 为即将播放的班级视频ID赋值
                        if (VideoPlayerHelper.current.banjiIDs == null) VideoPlayerHelper.current.banjiIDs = new List<long>();
                        // The playable ID list is emptied before rebuilding so removed videos drop
                        // out.
                        if (VideoPlayerHelper.current.banjiIDs.Count > 0) VideoPlayerHelper.current.banjiIDs.Clear();
                        #endregion
                        #region 有大章则先加载大章
                        if (childObjs != null && childObjs.Count > 0)
                        {
                            object o4;
                            foreach (Dictionary<string, object> d2 in childObjs)
                            {
                                o4 = null;
                                if (d2.TryGetValue("zjName", out o4))     //章名属性
                                {
                                    appendChapterName(sb, o4);
                                    object jc = null;
                                    if (d2.TryGetValue("sp", out jc) && jc is List<object>)
                                        appendVideoList(sb, jc as List<object>, ref e);
                                } 
                            }
                        } 
                        #endregion
                        else //无大章
                        {
                            object o5;
                            if (djo.TryGetValue("sp", out o5) && o5 is List<object>)
                                appendVideoList(sb, o5 as List<object>, ref e);
                        }

                        // The page is written only when the run was not cancelled and produced
                        // content; a header with the video count, class name and last-watched link
                        // is put in front.
                        if (!e.Cancel && !cStatic.IsNullOrWhiteSpace(sb))
                        {
                            var dt = VideoPlayerHelper.dbGet<string>(VideoPlayerHelper.enumRap.browser本班最后观看的视频, null, htmFullPath);
                            sb.Insert(0, string.Format("<div style=\"height:30px;cursor:pointer\" oncontextmenu=\"gL(1256,'sx');\" onclick=\"javascript:scroll(0,0)\" title=\"左击：返回顶部\r\n右击：刷新\"><div id=\"topNav\">[{0}{1}{2}{3}</div></div>", VideoPlayerHelper.current.banji.uploadNum, !(VideoPlayerHelper.current.banji.type >= 0 || VideoPlayerHelper.current.banji.Yearth != 2014) ? "讲，暂为2013版]" : "讲]", VideoPlayerHelper.current.ClassNode.Text, dt));

                            string html = VideoPlayerHelper.htmlVideoList.Replace("<$$VideoList$$>", sb.ToString());
                            File.WriteAllText(htmFullPath, html);
                        }
                    }
                }
                // When no page exists the result is the const视频录制中 text, which the completion
                // handler shows as a message.
                e.Result = File.Exists(htmFullPath) ? htmFullPath : VideoPlayerHelper.const视频录制中;
                #endregion
            }
        }

        /// <summary>
        /// Writes one HTML item per video, caches each video's JSON by ID and reports its order
        /// number; it stops and sets Cancel as soon as cancellation is requested.
        /// </summary>
        private void appendVideoList(StringBuilder sb, List<object> list, ref DoWorkEventArgs e)
        {
            if (sb != null && list != null && list.Count > 0)
            {
                VideoPlayerHelper.VideoInfo sp = null;
                string subject;
                foreach (Dictionary<string, object> dc1 in list)
                {
                    if (this.bwBrowser.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    sp = new VideoPlayerHelper.VideoInfo();
                    if (sp.Set(dc1))
                    {
                        subject = cStatic.SubStringToLength(sp.isDownLoad ? "<font style=\"color:#f30;\">[已下载]</font>" + sp.Subject : sp.Subject, 52, "...");//标题过长时截断
                        // In free-only mode a non-free video is locked: its title link uses "no"
                        // and it gets no actions or playable ID.
                        bool isLocked = VideoPlayerHelper.current._仅免费版 && !sp.isFree;
						#region 视频列表
                        //播放与下载功能响应
                        sb.AppendFormat("<div class=\"item\"><div title=\"{0}\" class=\"subject\" onclick=\"gL({1},'{2}');\">{3}.{4}</div><div class=\"opt\">", sp.Subject, sp.ID, isLocked ? "no" : "bf", sp.Orders, subject);
                        if (isLocked)
                        {
                            sb.Append("付费视频");
                        }
                        else
                        {
                            VideoPlayerHelper.current.banjiIDs.Add(sp.ID);//为即将播放的视频ID赋值
                            appendVideoOpt(sb, sp.ID, "bf", "播放");
                            // Download and delete links appear in member mode, and in free-only
                            // mode only for order numbers up to 10.
                            if (!VideoPlayerHelper.current._仅免费版 || sp.Orders <= 10)
                            {
                                if (sp.isDownLoad)
                                    appendVideoOpt(sb, sp.ID, "sc", "删除");
                                else
                                    appendVideoOpt(sb, sp.ID, "xz", "下载");
                            }
                            if (sp.lianxi) appendVideoOpt(sb, sp.ID, "lx", "练习");
                        }
                        sb.AppendFormat("</div><div class=\"describe\" title=\"{0}\">{1}</div></div>", sp.ID, sp.upTime.ToString("yyyy年MM月dd日 更新"));
                        #region 缓存相应IDsp
                        // This stored JSON is what browser_StartNavigate reads by ID when a link
                        // in the page is clicked.
                        VideoPlayerHelper.db.Set(sp.ID, sp.ToString()); //存储课程SP句柄进数据库
                        #endregion
                        #endregion
                        //进度声明
                        bwBrowser.ReportProgress(sp.Orders);
                    }
                }
            }
        }

        private void appendChapterName(StringBuilder sb, object zjName)
        {
            // Chapter headings are written as plain HTML blocks between video items.
            sb.AppendFormat("<div class=\"chapter\"><div class=\"zhangL\"></div><div class=\"zhangC\">{0}</div><div class=\"zhangR\"></div></div>", zjName);
        }

        /// <summary> 添加视频项的选项 </summary>
        /// <param name="id"></param>
        /// <param name="optCode">例如播放"bf",下载"xz",删除"sc"等</param>
        /// <param name="optName">例如："播放","下载","删除","练习"等</param>
        private StringBuilder appendVideoOpt(StringBuilder sb, long id, string optCode, string optName, string optDescript = null)
        {
            // Produces a gL(id,'code') link; a title attribute is added only when a description is
            // given.
            if (cStatic.IsNullOrWhiteSpace(optDescript))
                return sb.AppendFormat("<a href=\"#\" onclick=\"gL({0},'{1}');\">{2}</a> ", id, optCode, optName);
            else
                return sb.AppendFormat("<a href=\"#\" onclick=\"gL({0},'{1}');\" title=\"{3}\">{2}</a> ", id, optCode, optName, optDescript);
        }

        private void bwBrowser_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            #region 进度
            if (e != null)
            {
                // Example: order 7 of 28 videos gives 25 percent; the value is capped at 100 and
                // never shown below 1.
                int progReport = (int)Math.Min(100, e.ProgressPercentage * 100.0 / VideoPlayerHelper.current.videoCount);
                string msg = string.Format("加载数据，已完成 {0}% …", Math.Max(progReport, 1));
                browserMsg(msg, false);
            } 
            #endregion
        }

        /// <summary>
        /// Runs on the UI thread: rebuilds cbxClassVer from the version table, then shows the
        /// result page or error.
        /// </summary>
        private void bwBrowser_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            #region 批量更新版本Cbx。注意：自动触发版本选项的select_change事件，导致重复故意调用
            // The combo box is rebuilt only when the version table was refreshed and has rows.
            if (VideoPlayerHelper.current.banji != null && VideoPlayerHelper.current.tbClassVer != null && VideoPlayerHelper.current.tbClassVer.Depth > 0 && VideoPlayerHelper.current.tbClassVerNeedRefresh)
            {
                if (VideoPlayerHelper.current.dicClassVer == null) VideoPlayerHelper.current.dicClassVer = new Dictionary<int, VideoPlayerHelper.ClassInfo>();
                if (VideoPlayerHelper.current.dicClassVer.Count > 0) VideoPlayerHelper.current.dicClassVer.Clear();
                if (VideoPlayerHelper.current.MyClassIDs == null) VideoPlayerHelper.current.MyClassIDs = new List<long>();
                if (VideoPlayerHelper.current.MyClassIDs.Count > 0) VideoPlayerHelper.current.MyClassIDs.Clear();

                this.cbxClassVer.Items.Clear();
                int cbxindex;
                bool multiVersion;
                VideoPlayerHelper.ClassInfo bj = null;
                foreach (mRow dr in VideoPlayerHelper.current.tbClassVer.Rows)
                {
                    int uploadNum = dr.Get<int>(VideoPlayerHelper.enum班级.uploadNum, 50);
                    long myclassid = dr.Get<int>(VideoPlayerHelper.enum班级.MyClassID, 0);
                    VideoPlayerHelper.current.MyClassIDs.Add(myclassid);
                    int year = cStatic.Parse<int>(dr[VideoPlayerHelper.enum班级.Yearth], cStatic.Now.Year);
                    multiVersion = cStatic.Parse<int>(dr[VideoPlayerHelper.enum班级.MultiVersion]) == 1;
                    // Multi-version rows with a known teacher list add one entry per teacher found
                    // in dicTeacher; other rows add one entry with the row's own teacher.
                    if (multiVersion && VideoPlayerHelper.current.dicTeacher != null && VideoPlayerHelper.current.dicTeacher.Count > 0)
                    {
                        #region 大班，将下属老师加载到选项
                        string[] ss = Convert.ToString(dr[VideoPlayerHelper.enum班级.AllTeacherID]).Split(',');
                        foreach (string s in ss)
                        {
                            int tID = cStatic.Parse<int>(s);
                            if (tID > 0)
                            {
                                string teacher;
                                if (VideoPlayerHelper.current.dicTeacher.TryGetValue(tID, out teacher) && !cStatic.IsNullOrWhiteSpace(teacher))
                                {
                                    // Each entry holds a copy of the current class with the row's
                                    // values, stored in dicClassVer under the combo index it was
                                    // added at.
                                    bj = VideoPlayerHelper.current.banji.Copy(true);
                                    bj.Teacher = teacher;
                                    bj.tID = tID;
                                    bj.Yearth = year;
                                    bj.MyClassID = myclassid;
                                    bj.uploadNum = uploadNum;

                                    cbxindex = this.cbxClassVer.Items.Add(string.Format("{0} {1}版", teacher, year));
                                    VideoPlayerHelper.current.dicClassVer[cbxindex] = bj;
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region 普通班级
                        int tID = dr.Get<int>(VideoPlayerHelper.enum班级.tID, 0);
                        long sameMyClassID = dr.Get<int>(VideoPlayerHelper.enum班级.SameMyClassID, 0);
                        long oldClassid = dr.Get<int>(VideoPlayerHelper.enum班级.oldClassid, 0);
                        string teacher = dr[VideoPlayerHelper.enum班级.Teacher].ToString();

                        cbxindex = this.cbxClassVer.Items.Add(string.Format("{0} {1}版", teacher, year));
                        bj = VideoPlayerHelper.current.banji.Copy(true);
                        bj.Teacher = teacher;
                        bj.tID = tID;
                        bj.Yearth = year;
                        bj.MyClassID = myclassid;
                        bj.SameMyClassID = sameMyClassID;
                        bj.oldClassid = oldClassid;
                        VideoPlayerHelper.current.dicClassVer[cbxindex] = bj;
                        #endregion
                    }
                }
                if (this.cbxClassVer.Items.Count > 0)
                {
                    // Selecting index 0 raises cbxClassVer_SelectedIndexChanged, which starts
                    // bwBrowser again to build the list for that version.
                    this.cbxClassVer.SelectedIndex = 0;//自动执行select_change会导致重复刷新数据
                }
            }
            #endregion

            if (e != null)
            {
                // A cancelled run calls nodeClick again for ClassNode, which restarts loading for
                // the class clicked last.
                if (e.Error != null)
                    browserMsg(e.Error.ToString(), true, "加载课程列表失败");
                else if (e.Cancelled)
                    nodeClick(new TreeNodeMouseClickEventArgs(VideoPlayerHelper.current.ClassNode, MouseButtons.Left, 1, -2, -1), false);
                else if (!cStatic.IsNullOrWhiteSpace(e.Result))
                {
                    try
                    {
                        string htmlPath = e.Result.ToString();
                        if (File.Exists(htmlPath))
                        {
                            // The page path is turned into an address for navigation, and the
                            // playable IDs are saved under that path for the next run.
                            string url = cStatic.GetFormatUrl(htmlPath);
                            this.browser.Navigate(url);
                            #region 缓存视频ID列表到文件名对应的记录
                            if (VideoPlayerHelper.current.banjiIDs != null && VideoPlayerHelper.current.banjiIDs.Count > 0)
                                VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.browser本班视频ID集, JSON.Instance.ToJSON(VideoPlayerHelper.current.banjiIDs), htmlPath);
                            #endregion
                        }
                        else
                        {
                            browserMsg(htmlPath, false);
                        }

                        if (this.tvNav.SelectedNode != VideoPlayerHelper.current.ClassNode) this.tvNav.SelectedNode = VideoPlayerHelper.current.ClassNode;
                        this.btn批量下载.Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBoxEx.Show(cStatic.GetDeepestExceptionMsg(ex, 0), "加载视频列表失败：", 10);
                    }
                }
            }
            // The combo stays disabled while a new run started from the selection handler is still
            // busy.
            this.cbxClassVer.Enabled = !this.bwBrowser.IsBusy;
        }
        #endregion

        /// <summary> 显示弹出菜单 </summary>
        private void 菜单ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.menu.Show(Control.MousePosition);
        }

        /// <summary> （快捷键）加速 </summary>
        private void 加速01ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each step is 0.1, raising the speed until it reaches 3.0 and lowering it down to
            // 0.1; playSpeed_ValueChanged passes every change to the player.
            if (this.playSpeed.Value < 3) this.playSpeed.Value += 0.1m;
        }

        /// <summary> （快捷键）减速 </summary>
        private void 减速01ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.playSpeed.Value > .1m) this.playSpeed.Value -= 0.1m;
        }

        /// <summary> 原速播放 </summary>
        private void 原速播放ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Setting the combo text to "1.0" selects that item, keeping the combo in step with
            // playSpeed.
            if (this.playSpeed.Value != 1) this.playSpeed.Value = 1;
            this.cbxPlaySpeed.Text = "1.0";
        }

        private void btnSpeedSlow_MouseClick(object sender, MouseEventArgs e)
        {
            // On both arrows a right click restores normal speed and a left click steps the speed.
            if (e.Button == MouseButtons.Right) 原速播放ToolStripMenuItem_Click(sender, e);
            else if (e.Button == MouseButtons.Left) 减速01ToolStripMenuItem_Click(sender, e);
        }

        private void btnSpeedFast_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) 原速播放ToolStripMenuItem_Click(sender, e);
            else if (e.Button == MouseButtons.Left) 加速01ToolStripMenuItem_Click(sender, e);
        }

        private void btn静音切换_Click(object sender, EventArgs e)
        {
            // A null Tag means sound is on; muting stores an empty string and disables the volume
            // slider until unmuted.
            bool isMute = this.btn静音切换.Tag == null;
            mpv.Mute(isMute);
            if (isMute)
            {
                this.btn静音切换.Image = Properties.Resources.voiceMute;
                this.btn静音切换.Tag = string.Empty;
                this.voiceBar.Enabled = false;
            }
            else
            {
                this.btn静音切换.Image = Properties.Resources.voice;
                this.btn静音切换.Tag = null;
                this.voiceBar.Enabled = true;
            }
        }

        private void playSpeed_ValueChanged(object sender, EventArgs e)
        {
            mpv.Speed(this.playSpeed.Value);
        }

        private void 缩放到150ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // These menu items only pass fixed magnifications; 100 always exceeds the screen, so
            // resizeByVideo shrinks it to the largest fitting size.
            resizeByVideo(1.5);
        }

        private void 缩放到200ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            resizeByVideo(2);
        }

        private void 缩放到最大可视化ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            resizeByVideo(100);
        }

        private void 缩放到50ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            resizeByVideo(0.5);
        }

        private void voiceBar_ScrollEnd(object sender, ScrollEventArgs e)
        {
            // The new volume is applied only when it differs from Info.Volume; UpdateVolume then
            // enforces its 1 to 100 range.
            if(e.NewValue != Info.Volume)
            {
                UpdateVolume(e.NewValue);
                this.toolTip.SetToolTip(this.voiceBar, string.Format("音量：{0}%", e.NewValue));
            }
        }

        private void seekBar_MouseEnter(object sender, EventArgs e)
        {
            // The tooltip shows the hovered position formatted as a time from its seconds value.
            this.toolTip.SetToolTip(this.seekBar, TimeSpan.FromSeconds(this.seekBar.ValueHover).ToString());
        }

        private void menuBrowser_Opening(object sender, CancelEventArgs e)
        {
            WebBrowser wb = this.browser;
            // The browser menu opens only on the index page and only over a link; elsewhere it is
            // cancelled, and a non-link click also returns to the index page.
            if (wb.Url != VideoPlayerHelper.UriIndex)
            {
                e.Cancel = true;
            }
            else
            {
                HtmlElement a = wb.Document.ActiveElement;
                if (a.TagName == "A")
                {
                    // The link's examid, classid, wxname and href attributes fill the menu items'
                    // Tags; the menu is cancelled when the first three are all missing.
                    VideoPlayerHelper.current.FreeExamName = a.InnerText;
                    string examID = a.GetAttribute("examid");
                    在线模考ToolStripMenuItem.Enabled = !cStatic.IsNullOrWhiteSpace(examID);
                    在线模考ToolStripMenuItem.Tag = string.Format("http://learn.school.example/search/UserCenter/examCenter/examlist.asp?ks={0}&guest=1", examID);

                    string classID = a.GetAttribute("classid");
                    免费体验ToolStripMenuItem.Enabled = !cStatic.IsNullOrWhiteSpace(classID);
                    免费体验ToolStripMenuItem.Tag = classID;
                    string wxname = a.GetAttribute("wxname");
                    网络课程ToolStripMenuItem.Enabled = !cStatic.IsNullOrWhiteSpace(wxname);
                    网络课程ToolStripMenuItem.Tag = string.Format("http://learn.school.example/{0}/", wxname);
                    string 服务器网址 = a.GetAttribute("href");
                    转到网站ToolStripMenuItem.Enabled = !cStatic.IsNullOrWhiteSpace(服务器网址);
                    转到网站ToolStripMenuItem.Tag = 服务器网址;
                    e.Cancel = !在线模考ToolStripMenuItem.Enabled && !免费体验ToolStripMenuItem.Enabled && !网络课程ToolStripMenuItem.Enabled;
                }
                else
                {
                    e.Cancel = true;
                    this.browser.Navigate(VideoPlayerHelper.UriIndex);
                }
            }
        }

        private void 打开Tag网址ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Tag of the clicked item holds the address set in menuBrowser_Opening.
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if(menu != null && !cStatic.IsNullOrWhiteSpace(menu.Tag))
                VideoPlayerHelper.Login(null, null, false, menu.Tag.ToString());
        }

        private void 免费体验ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A running tree build blocks the request; the tree is rebuilt only when the
            // placeholder does not already end with the current free exam name.
            if (this.bwTv.IsBusy)
            {
                browserMsg("上一请求进行中，请稍候…");
            }
            else if (!cStatic.IsNullOrWhiteSpace(免费体验ToolStripMenuItem.Tag))
            {
                if (VideoPlayerHelper.current.FreeExamName == null || !tn233FreeClass.Text.EndsWith(VideoPlayerHelper.current.FreeExamName))
                {
                    if (tn233FreeClass.Nodes.Count > 0) tn233FreeClass.Nodes.Clear();
                    tn233FreeClass.Text = "努力加载班级...";
                    // An empty string argument makes bwTv_DoWork treat the run as a free trial.
                    this.bwTv.RunWorkerAsync(string.Empty);
                }
            }
            else
                browserMsg("无法访问服务器…");
        }

        private void 导航到免费视听选择页面ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.browser.Navigate(VideoPlayerHelper.UriIndex);
        }

        private void 清理缓存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs only online; null event arguments, as passed by doServerCmd, skip the
            // confirmation box.
            if (cStatic.IsOnline && (e == null || MessageBoxEx.Show("清理缓存后：\r\n离线登录功能失效；\r\n\r\n是否仍要清理缓存？\n", "请慎重操作！", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, 10) == DialogResult.Yes))
            {
                List<string> tempFolders = cStatic.GetTempFolderList(false);
                foreach (string tempFolder in tempFolders)
                {
                    //删除临时目录及其子目录中的缓存文件
                    cStatic.ForeachFile(tempFolder, File.Delete, SearchOption.AllDirectories,
                        VideoPlayerHelper.const缓存后缀x, "*.json","*.wa", "*.tmp", "*.txt", "*.0", "*.0001.*");
                }

                // The cached list folder is deleted, then every sub-folder of that name under
                // BaseFolder, ignoring failures on each.
                cStatic.Delete(cStatic.BaseFolder, "VideoList");
                cStatic.ForeachFolder(cStatic.BaseFolder, fullpath =>
                {
                    try
                    {
                        Directory.Delete(fullpath, true);//如果目录中包含内容，需要使用重载传入参数true
                    }
                    catch (Exception)
                    {
                    }
                }, "VideoList");

                #region 清理3天前的日志
                try
                {
                    string logFolder = config.logDirFullPath;
                    if (Directory.Exists(logFolder))
                    {
                        // Log files last written before midnight three days ago are deleted;
                        // example: on the 10th, files from before the 7th go.
                        DateTime dtMin = DateTime.Today.AddDays(-3);
                        cStatic.ForeachFile(logFolder, @file =>
                        {

                            if (File.Exists(@file) && File.GetLastWriteTime(@file) < dtMin)
                            {
                                File.Delete(@file);
                            }
                        }, SearchOption.TopDirectoryOnly, "*");
                    }
                }
                catch { }
                #endregion

                MessageBoxEx.Show("缓存已清理！", 1);
            }
        }

        private void 刷新当前班级ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Deleting the cached list folder and re-clicking the class node makes bwBrowser fetch
            // the class again.
            cStatic.Delete(cStatic.BaseFolder, "VideoList");

            if (VideoPlayerHelper.current.ClassNode != null)
            {
                nodeClick(new TreeNodeMouseClickEventArgs(VideoPlayerHelper.current.ClassNode, MouseButtons.Left, 1, -1, -1), false);
            }
        }

        private void cbxPlaySpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Text that does not parse falls back to speed 1.
            this.playSpeed.Value = cStatic.Parse<decimal>(this.cbxPlaySpeed.Text, 1m);
        }

        private void browser_DragFile(object sender, DragFileEventArgs e)
        {
            // Only the first dropped file is opened, and only when it exists.
            if (e.Files != null && e.Files.Length > 0)
            {
                string file = e.Files[0];
                if (File.Exists(file))
                {
                    open(file, false);
                }
            }
        }

        private void btnDownLoad_Click(object sender, EventArgs e)
        {
            if (VideoPlayerHelper.current.shipin != null && VideoPlayerHelper.current.shipin.ID > 0)
            {
                // A local Info.Url means the video is already on disk; otherwise the current video
                // is queued when the server is reachable.
                if (File.Exists(Info.Url))
                {
                    MessageBoxEx.Show("该讲已下载！", 1);
                }
                else if (cStatic.IsOnline)
                {
                    #region 在窗体中添加下载项
                    downloadList1.NewFileDownload(Info.Url, Info.FileName, VideoPlayerHelper.current.shipin.ToString());
                    #endregion
                }
                else MessageBoxEx.Show("您当前无法访问下载服务器！", 2);
            }
        }

        private void btnTo播放器_Click(object sender, EventArgs e)
        {
            // These three buttons each request one view from setVisibleUI.
            setVisibleUI(VideoPlayerHelper.uiVisible.播放器);
        }

        private void btnTo浏览器_Click(object sender, EventArgs e)
        {
            setVisibleUI(VideoPlayerHelper.uiVisible.浏览器);
        }

        private void btnTo下载器_Click(object sender, EventArgs e)
        {
            setVisibleUI(VideoPlayerHelper.uiVisible.下载器);
        }

        private void 在线帮助ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            VideoPlayerHelper.Login(null, null, false, "http://www.school.example/about/help/player/");
        }

        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the version string, adding a marker when registration has not been done.
            MessageBoxEx.Show(string.Format("您的版本：{0}",
                VideoPlayerHelper.当前版本日期 + "_" + System.Windows.Forms.Application.ProductVersion +
                (!VideoPlayerHelper.hasReg ? " [未注册]" : null)),
                "233网校播放器 [客服热线：4000-000-000]",
                15);
        }

        private void 停止ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stopping also returns the seek bar to zero.
            mpv.Stop();
            seekBar.Value = 0;
        }

        private void tvNav_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter toggles a parent node open or closed and clicks a leaf.
            if (e.KeyCode == Keys.Enter && this.tvNav.SelectedNode != null)
            {
                if (this.tvNav.SelectedNode.Nodes.Count > 0) this.tvNav.SelectedNode.Toggle();
                else nodeClick(new TreeNodeMouseClickEventArgs(this.tvNav.SelectedNode, MouseButtons.Left, 1, -1, -1), false);
            }
        }

        private void 会员中心ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            VideoPlayerHelper.Login(null, null, false, "http://learn.school.example/search/UserCenter/");
        }

        private void 我为什么离线ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows a notice, then starts an asynchronous request to the server; the result is
                // handled in wc_DownloadStringCompleted.
                using (WebClientEx wc = new WebClientEx())
                {
                    MessageBoxEx.Show("即将为您进行网络诊断，请注意下一个消息框的结果！", "诊断最多耗时2分钟，请耐心等待…", 2);
                    var uri = new Uri(cStatic.GetServerUrl(null));
                    wc.DownloadStringCompleted += wc_DownloadStringCompleted;
                    wc.DownloadStringAsync(uri);
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(cStatic.GetDeepestExceptionMsg(ex, 1), "操作异常：");
            }
        }

        /// <summary>
        /// Pings the base media host and ten numbered hosts with an 800 ms timeout, reports the
        /// fastest, then appends the server reply, the error text, or a default hint when the
        /// request was cancelled.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            string ip = "f4v.school.example";
            string bestIp = ip;
            long ms = cStatic.Ping(ip, 800);
            // The best time starts at int.MaxValue, so any reply below it becomes the first best.
            long best = int.MaxValue;

            if (ms < int.MaxValue)
            {
                best = ms;
            }
            sb.AppendFormat("ping {0} ：{1}ms", ip, ms).AppendLine();

            for (int i = 1; i < 11; i++)
            {
                ip = string.Format("{0}f4v.school.example", i);
                ms = cStatic.Ping(ip, 800);

                if (ms < best)
                {
                    bestIp = ip;
                    best = ms;
                }
                sb.AppendFormat("ping {0} ：{1}ms", ip, ms).AppendLine();
            }
            sb.AppendFormat("您当前最快的服务器： {0} 响应时间：{1}ms", bestIp, best).AppendLine();

            string strResult = "网络不稳定或软件被阻止联网！建议：\r\n\r\n1、检查并更改您的网络或防火墙设置！\r\n2、若您通过内部局域网联网，请联系网管开放本软件的联网请求。\r\n3、必要时请联系网络服务商解决。\n";
            if (e != null && !e.Cancelled)
            {
                if (e.Error != null)
                {
                    strResult = cStatic.GetDeepestExceptionMsg(e.Error, 1);
                }
                else
                {
                    strResult = e.Result;
                }
            }
            sb.AppendLine().AppendLine(strResult);

            MessageBoxEx.Show(sb.ToString(), "诊断结果或服务器返回值：");
        }

        private void menu_Opening(object sender, CancelEventArgs e)
        {
            // Menu items are synchronised with the online state, the current class and the two
            // option flags each time the menu opens.
            this.清理缓存ToolStripMenuItem.Enabled = cStatic.IsOnline;
            this.刷新当前班级ToolStripMenuItem.Enabled = VideoPlayerHelper.current.ClassNode != null;

            this.离线模式ToolStripMenuItem.Checked = cStatic.IsNetworkOff;
            this.自动记忆进度ToolStripMenuItem.Checked = VideoPlayerHelper.autoResumeDuration;
        }

        private void btn批量下载_Click(object sender, EventArgs e)
        {
            // Batch download needs member mode and a class page in the browser, and waits while
            // bwBrowser is busy.
            if (VideoPlayerHelper.current._仅免费版 || cStatic.IsNullOrWhiteSpace(this.browser.Url) || this.browser.Url == VideoPlayerHelper.UriIndex)
            {
                MessageBoxEx.Show("请先选择一个您已经购买的班级！", 2);
            }
            else if (this.bwBrowser.IsBusy)
            {
                MessageBoxEx.Show("正在加载数据，请稍等！", 1);
            }
            else
            {
                MatchCollection cs = VideoPlayerHelper.regex批量下载.Matches(this.browser.DocumentText);
                if (cs != null && cs.Count > 0)
                {
                    long id;
                    string json;
                    string url;
                    string title;
                    bool all = true;
                    for (int i = 0; i < cs.Count; i++)
                    {
                        // Each regex match is parsed as a video ID; non-positive values are
                        // skipped.
                        id = cStatic.Parse<long>(cs[i].Value, -99);
                        if (id > 0)
                        {
                            json = VideoPlayerHelper.GetVideoJson(id);
                            url = cStatic.GetValueFromJson(json, "Url");
                            title = cStatic.GetValueFromJson(json, "Subject", "", enumEnType.Escape);
                            // The index and the all flag go to NewFileDownload; a Yes answer
                            // clears the flag for later items and Abort stops the loop.
                            DialogResult dr = this.downloadList1.NewFileDownload(url, title, json, i, all);
                            if (dr == DialogResult.Yes) all = false;
                            else if (dr == DialogResult.Abort)
                            {
                                //用户请求中断批量操作
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void btn后退_Click(object sender, EventArgs e)
        {
            // Both buttons fall back to a short message when there is no page in that direction.
            if (this.browser.CanGoBack) this.browser.GoBack();
            else MessageBoxEx.Show("已到历史记录第一项", 1);
        }

        private void btn前进_Click(object sender, EventArgs e)
        {
            if (this.browser.CanGoForward) this.browser.GoForward();
            else MessageBoxEx.Show("已到历史记录最末项", 1);
        }

        private void 选项设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the settings window through GetExistsForm.
            cStatic.GetExistsForm<frmSettings>(true, true);
        }

        private void 班级列表排序ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item's text tracks the next sort order: choosing descending flips the text to
            // ascending and back.
            bool isDesc = this.班级列表排序ToolStripMenuItem.Text == "按班级名称降序";
            tvNavSortAndExpand(isDesc);

            this.班级列表排序ToolStripMenuItem.Text = isDesc ? "按班级名称升序" : "按班级名称降序";
        }

        private void 刷新本节点ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Refresh works only on a selected leaf class node; it deletes the cached page and
                // clicks the node again so bwBrowser writes a new one.
                TreeNode tn = this.tvNav.SelectedNode;
                if (tn != null && tn.Nodes.Count == 0 && tn.Tag is VideoPlayerHelper.ClassInfo)
                {
                    string htmlPath = VideoPlayerHelper.current.htmFullPath;
                    if (File.Exists(htmlPath))
                    {
                        File.Delete(htmlPath);
                        nodeClick(new TreeNodeMouseClickEventArgs(tn, MouseButtons.Left, 1, -2, -1), false);
                    }
                }
            }
            catch { }
        }

        private void 查看本节点mRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var tn = this.tvNav.SelectedNode;
            // Nodes tagged with an mRow show each cell name and value; other tags show their
            // ToString text.
            if (tn != null && tn.Tag != null)
            {
                if (tn.Tag is mRow)
                {
                    StringBuilder sb = new StringBuilder();
                    mRow dr = tn.Tag as mRow;
                    sb.AppendFormat("{0,19}：{1}", "节点全路径", tn.FullPath).AppendLine();
                    foreach (mCell dc in (List<mCell>)dr)
                    {
                        sb.AppendFormat("{0,24}：{1}", dc.ColumnName, dc.Value).AppendLine();
                    };

                    MessageBoxEx.Show(sb.ToString());
                }
                else
                {
                    MessageBoxEx.Show(tn.Tag.ToString(), tn.FullPath);
                }
            }
        }

        private void menuTvNode_Opening(object sender, CancelEventArgs e)
        {
            // The debug item shows only in debug builds, on the author's machine, or when the
            // network test set is233局域网用户.
            this.查看本节点mRowToolStripMenuItem.Visible = cStatic.isDebug || VideoPlayerHelper.is233局域网用户 || cStatic.isAuthorPC;
        }

        private void 播放器日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one log window is created; an existing one is returned by GetExistsForm.
            if (cStatic.GetExistsForm<frmLog>(true, false) == null)
            {
                var frm = new frmLog(mpv);
                frm.Output = mpv.GetLog(false);
                frm.Show();
            }
        }

        private void 在线反馈ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The feedback window is opened through GetExistsForm.
            cStatic.GetExistsForm<frmIM>(true, true);
        }

        private void btn静音切换_MouseEnter(object sender, EventArgs e)
        {
            this.voiceBar.Left = this.btn静音切换.Right + 2;   //隐藏时面板改变大小（全屏切换），Mono 不移动它
            this.voiceBar.Show();
        }

        private void panelPlayerBottom_MouseMove(object sender, MouseEventArgs e)
        {
            // The volume slider stays shown while the pointer is over it or over the mute button;
            // leaving both hides it and moves focus to the seek bar.
            if (e != null && this.btn静音切换.Enabled)
            {
                if ((e.X > this.voiceBar.Left && e.X < this.voiceBar.Right)
                    && (e.Y > this.voiceBar.Top && e.Y < this.voiceBar.Bottom)
                    || this.btn静音切换.Bounds.Contains(e.Location)   //Mono 里面板的移动可晚于喇叭的进入
                    )
                    this.voiceBar.Show();
                else
                {
                    this.voiceBar.Hide();
                    this.seekBar.Select();
                }
            }
        }

        private void cbxClassVer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting an entry makes its class copy current; a copy is a new object, so the
            // reference check passes after each rebuild.
            if(VideoPlayerHelper.current.dicClassVer != null && VideoPlayerHelper.current.dicClassVer.Count > 0)
            {
                VideoPlayerHelper.ClassInfo bj = null;
                if (VideoPlayerHelper.current.dicClassVer.TryGetValue(this.cbxClassVer.SelectedIndex, out bj) && bj != null)
                {
                    if(!object.ReferenceEquals(VideoPlayerHelper.current.banji, bj))
                    {
                        VideoPlayerHelper.current.banji = bj;
                        int year = bj.Yearth;
                        int yxqYear = bj.yxq.Year;
                        //刷新班级列表
                        if (VideoPlayerHelper.current._班级来自免费节点 || year < 2114 || (year == 2114 && yxqYear > 2013))
                        {
                            this.cbxClassVer.Enabled = false;
                            this.bwBrowser.RunWorkerAsync(false);
                        }
                        else
                        {
                            MessageBoxEx.Show("您尚未购买2014版课程，如有需要请先购买！", 3);
                            int nextIdx = this.cbxClassVer.SelectedIndex + 1;
                            if (nextIdx < this.cbxClassVer.Items.Count) this.cbxClassVer.SelectedIndex = nextIdx;
                        }
                    }
                }
            }
        }

        private void cbxClassVer_DropDown(object sender, EventArgs e)
        {
            // A running list load is reported when the drop-down opens.
            if (this.bwBrowser.IsBusy)
            {
                MessageBox.Show("上一个请求进行中...", "请稍候！");
            }
        }

        private void 离线模式ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both options toggle a checkbox and copy the state into a shared flag.
            this.离线模式ToolStripMenuItem.Checked = !this.离线模式ToolStripMenuItem.Checked;
            cStatic.IsNetworkOff = this.离线模式ToolStripMenuItem.Checked; 
        }

        private void 自动记忆进度ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.自动记忆进度ToolStripMenuItem.Checked = !this.自动记忆进度ToolStripMenuItem.Checked;
            VideoPlayerHelper.autoResumeDuration = this.自动记忆进度ToolStripMenuItem.Checked; 
        }

        private void btnOnlineVideoType_Click(object sender, EventArgs e)
        {
            string currentTagValue = this.btnOnlineVideoType.Text;
            // The label cycles through three qualities, 0 to 1 to 2 and back to 0, and the index
            // is saved for later online videos.
            switch (currentTagValue)
            {
                case "在线流畅":
                    VideoPlayerHelper.videoTypeIndex = 1; //切到 在线高清
                    this.btnOnlineVideoType.Text = "在线高清";
                    break;
                case "在线高清":
                    VideoPlayerHelper.videoTypeIndex = 2;  //在线超清
                    this.btnOnlineVideoType.Text = "在线超清";
                    break;
                case "在线超清":
                    VideoPlayerHelper.videoTypeIndex = 0;  //在线流畅
                    this.btnOnlineVideoType.Text = "在线流畅";
                    break;
            }
        }

        #region Windows 窗体设计器生成的代码
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // Releases the components container; any exception during disposal is swallowed.
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the menus, sliders, buttons, browser, tree and three BackgroundWorkers, wires
        /// their events to the handlers above, and adds the controls to the form. The speed list
        /// has six items with "1.0" at index 1, seekBar and the download button start disabled,
        /// voiceBar starts hidden at 67, and the form accepts dropped files.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.themeEdit1 = new ThemeEdit();
            this.videoPanel = new Panel();
            this.menu = new ContextMenuStrip(this.components);
            this.打开文件ToolStripMenuItem = new ToolStripMenuItem();
            this.打开URLToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemHrLine = new ToolStripSeparator();
            this.全屏切换ToolStripMenuItem = new ToolStripMenuItem();
            this.最佳观看尺寸ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemHrLine2 = new ToolStripSeparator();
            this.登录ToolStripMenuItem = new ToolStripMenuItem();
            this.注册ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.播放控制ToolStripMenuItem = new ToolStripMenuItem();
            this.暂停播放ToolStripMenuItem = new ToolStripMenuItem();
            this.停止ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.原速播放ToolStripMenuItem = new ToolStripMenuItem();
            this.减速01ToolStripMenuItem = new ToolStripMenuItem();
            this.加速01ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.缩放到150ToolStripMenuItem = new ToolStripMenuItem();
            this.缩放到200ToolStripMenuItem = new ToolStripMenuItem();
            this.缩放到100ToolStripMenuItem = new ToolStripMenuItem();
            this.缩放到50ToolStripMenuItem = new ToolStripMenuItem();
            this.缩放到最大可视化ToolStripMenuItem = new ToolStripMenuItem();
            this.刷新当前班级ToolStripMenuItem = new ToolStripMenuItem();
            this.清理缓存ToolStripMenuItem = new ToolStripMenuItem();
            this.选项设置ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem4 = new ToolStripSeparator();
            this.自动记忆进度ToolStripMenuItem = new ToolStripMenuItem();
            this.离线模式ToolStripMenuItem = new ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new ToolStripMenuItem();
            this.我为什么离线ToolStripMenuItem = new ToolStripMenuItem();
            this.播放器日志ToolStripMenuItem = new ToolStripMenuItem();
            this.在线帮助ToolStripMenuItem = new ToolStripMenuItem();
            this.在线反馈ToolStripMenuItem = new ToolStripMenuItem();
            this.关于ToolStripMenuItem = new ToolStripMenuItem();
            this.seekBar = new Slider();
            this.labTime = new LabelEx();
            this.browser = new ExtendedWebBrowser();
            this.menuBrowser = new ContextMenuStrip(this.components);
            this.免费体验ToolStripMenuItem = new ToolStripMenuItem();
            this.在线模考ToolStripMenuItem = new ToolStripMenuItem();
            this.网络课程ToolStripMenuItem = new ToolStripMenuItem();
            this.转到网站ToolStripMenuItem = new ToolStripMenuItem();
            this.tvNav = new TreeViewEx();
            this.menuTvNode = new ContextMenuStrip(this.components);
            this.刷新本节点ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem6 = new ToolStripSeparator();
            this.查看本节点mRowToolStripMenuItem = new ToolStripMenuItem();
            this.班级列表排序ToolStripMenuItem = new ToolStripMenuItem();
            this.splitContainer1 = new SplitContainer();
            this.btn静音切换 = new PictureBox();
            this.btnFullScreen = new PictureBox();
            this.loadingVideo = new PictureBox();
            this.bwTv = new BackgroundWorker();
            this.bwBrowser = new BackgroundWorker();
            this.menuTop = new MenuStrip();
            this.菜单ToolStripMenuItem = new ToolStripMenuItem();
            this.登录ToolStripMenuItem1 = new ToolStripMenuItem();
            this.注册ToolStripMenuItem1 = new ToolStripMenuItem();
            this.会员中心ToolStripMenuItem = new ToolStripMenuItem();
            this.imgList = new ImageList(this.components);
            this.bwPlayer = new BackgroundWorker();
            this.voiceBar = new Slider();
            this.panelPlayerBottom = new Panel();
            this.btnOnlineVideoType = new LinkBtn();
            this.btnDownLoad = new LinkBtn();
            this.labelEx2 = new LabelEx();
            this.cbxPlaySpeed = new ComboBox();
            this.btn下一讲 = new LinkBtn();
            this.btn上一讲 = new LinkBtn();
            this.btn最佳视频尺寸 = new LinkBtn();
            this.btn播放或暂停 = new playOrPauseBtn();
            this.cbxClassVer = new ComboBox();
            this.btn前进 = new LinkBtn();
            this.btn后退 = new LinkBtn();
            this.btn批量下载 = new LinkBtn();
            this.btnTo下载器 = new LinkBtn();
            this.btnTo浏览器 = new LinkBtn();
            this.btnTo播放器 = new LinkBtn();
            this.btnSpeedFast = new HoverBtn();
            this.btnSpeedSlow = new HoverBtn();
            this.downloadList1 = new DownloadList();
            this.btnIndexPage = new LinkBtn();
            this.playSpeed = new PlaySpeed();
            this.menu.SuspendLayout();
            this.menuBrowser.SuspendLayout();
            this.menuTvNode.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btn静音切换)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnFullScreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loadingVideo)).BeginInit();
            this.menuTop.SuspendLayout();
            this.panelPlayerBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btn播放或暂停)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSpeedFast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSpeedSlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.playSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // themeEdit1
            // 
            this.themeEdit1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.themeEdit1.BackColor = Color.Transparent;
            this.themeEdit1.Location = new Point(694, 4);
            this.themeEdit1.Name = "themeEdit1";
            this.themeEdit1.Size = new Size(22, 22);
            this.themeEdit1.TabIndex = 1;
            this.themeEdit1.Text = "themeEdit1";
            this.toolTip.SetToolTip(this.themeEdit1, "主题和样式设置");
            // 
            // videoPanel
            // 
            this.videoPanel.BackColor = Color.Black;
            this.videoPanel.ContextMenuStrip = this.menu;
            this.videoPanel.Location = new Point(2, 28);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new Size(83, 54);
            this.videoPanel.TabIndex = 3;
            this.videoPanel.MouseClick += new MouseEventHandler(this.videoPanel_MouseClick);
            this.videoPanel.MouseDoubleClick += new MouseEventHandler(this.videoPanel_MouseDoubleClick);
            // 
            // menu
            // 
            this.menu.Items.AddRange(new ToolStripItem[] {
            this.打开文件ToolStripMenuItem,
            this.打开URLToolStripMenuItem,
            this.toolStripMenuItemHrLine,
            this.全屏切换ToolStripMenuItem,
            this.最佳观看尺寸ToolStripMenuItem,
            this.toolStripMenuItemHrLine2,
            this.登录ToolStripMenuItem,
            this.注册ToolStripMenuItem,
            this.toolStripMenuItem1,
            this.播放控制ToolStripMenuItem,
            this.刷新当前班级ToolStripMenuItem,
            this.清理缓存ToolStripMenuItem,
            this.选项设置ToolStripMenuItem,
            this.toolStripMenuItem4,
            this.自动记忆进度ToolStripMenuItem,
            this.离线模式ToolStripMenuItem,
            this.帮助ToolStripMenuItem});
            this.menu.Name = "menu";
            this.menu.Size = new Size(147, 314);
            this.menu.Opening += new CancelEventHandler(this.menu_Opening);
            // 
            // 打开文件ToolStripMenuItem
            // 
            this.打开文件ToolStripMenuItem.Name = "打开文件ToolStripMenuItem";
            this.打开文件ToolStripMenuItem.Size = new Size(146, 22);
            this.打开文件ToolStripMenuItem.Text = "打开文件";
            this.打开文件ToolStripMenuItem.Click += new EventHandler(this.打开文件ToolStripMenuItem_Click);
            // 
            // 打开URLToolStripMenuItem
            // 
            this.打开URLToolStripMenuItem.Name = "打开URLToolStripMenuItem";
            this.打开URLToolStripMenuItem.Size = new Size(146, 22);
            this.打开URLToolStripMenuItem.Text = "打开URL";
            this.打开URLToolStripMenuItem.Click += new EventHandler(this.打开URLToolStripMenuItem_Click);
            // 
            // toolStripMenuItemHrLine
            // 
            this.toolStripMenuItemHrLine.Name = "toolStripMenuItemHrLine";
            this.toolStripMenuItemHrLine.Size = new Size(143, 6);
            // 
            // 全屏切换ToolStripMenuItem
            // 
            this.全屏切换ToolStripMenuItem.Name = "全屏切换ToolStripMenuItem";
            this.全屏切换ToolStripMenuItem.Size = new Size(146, 22);
            this.全屏切换ToolStripMenuItem.Text = "全屏切换";
            this.全屏切换ToolStripMenuItem.Click += new EventHandler(this.全屏切换ToolStripMenuItem_Click);
            // 
            // 最佳观看尺寸ToolStripMenuItem
            // 
            this.最佳观看尺寸ToolStripMenuItem.Name = "最佳观看尺寸ToolStripMenuItem";
            this.最佳观看尺寸ToolStripMenuItem.Size = new Size(146, 22);
            this.最佳观看尺寸ToolStripMenuItem.Text = "最佳观看尺寸";
            this.最佳观看尺寸ToolStripMenuItem.Click += new EventHandler(this.最佳观看尺寸ToolStripMenuItem_Click);
            // 
            // toolStripMenuItemHrLine2
            // 
            this.toolStripMenuItemHrLine2.Name = "toolStripMenuItemHrLine2";
            this.toolStripMenuItemHrLine2.Size = new Size(143, 6);
            // 
            // 登录ToolStripMenuItem
            // 
            this.登录ToolStripMenuItem.Name = "登录ToolStripMenuItem";
            this.登录ToolStripMenuItem.Size = new Size(146, 22);
            this.登录ToolStripMenuItem.Text = "登录";
            this.登录ToolStripMenuItem.Click += new EventHandler(this.登录ToolStripMenuItem_Click);
            // 
            // 注册ToolStripMenuItem
            // 
            this.注册ToolStripMenuItem.Name = "注册ToolStripMenuItem";
            this.注册ToolStripMenuItem.Size = new Size(146, 22);
            this.注册ToolStripMenuItem.Text = "注册";
            this.注册ToolStripMenuItem.Click += new EventHandler(this.注册ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(143, 6);
            // 
            // 播放控制ToolStripMenuItem
            // 
            this.播放控制ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.暂停播放ToolStripMenuItem,
            this.停止ToolStripMenuItem,
            this.toolStripMenuItem2,
            this.原速播放ToolStripMenuItem,
            this.减速01ToolStripMenuItem,
            this.加速01ToolStripMenuItem,
            this.toolStripMenuItem3,
            this.缩放到150ToolStripMenuItem,
            this.缩放到200ToolStripMenuItem,
            this.缩放到100ToolStripMenuItem,
            this.缩放到50ToolStripMenuItem,
            this.缩放到最大可视化ToolStripMenuItem});
            this.播放控制ToolStripMenuItem.Name = "播放控制ToolStripMenuItem";
            this.播放控制ToolStripMenuItem.Size = new Size(146, 22);
            this.播放控制ToolStripMenuItem.Text = "播放控制";
            // 
            // 暂停播放ToolStripMenuItem
            // 
            this.暂停播放ToolStripMenuItem.Name = "暂停播放ToolStripMenuItem";
            this.暂停播放ToolStripMenuItem.Size = new Size(158, 22);
            this.暂停播放ToolStripMenuItem.Text = "暂停/播放";
            this.暂停播放ToolStripMenuItem.Click += new EventHandler(this.暂停播放ToolStripMenuItem_Click);
            // 
            // 停止ToolStripMenuItem
            // 
            this.停止ToolStripMenuItem.Name = "停止ToolStripMenuItem";
            this.停止ToolStripMenuItem.Size = new Size(158, 22);
            this.停止ToolStripMenuItem.Text = "停止";
            this.停止ToolStripMenuItem.Click += new EventHandler(this.停止ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(155, 6);
            // 
            // 原速播放ToolStripMenuItem
            // 
            this.原速播放ToolStripMenuItem.Name = "原速播放ToolStripMenuItem";
            this.原速播放ToolStripMenuItem.Size = new Size(158, 22);
            this.原速播放ToolStripMenuItem.Text = "原速播放";
            this.原速播放ToolStripMenuItem.Click += new EventHandler(this.原速播放ToolStripMenuItem_Click);
            // 
            // 减速01ToolStripMenuItem
            // 
            this.减速01ToolStripMenuItem.Name = "减速01ToolStripMenuItem";
            this.减速01ToolStripMenuItem.Size = new Size(158, 22);
            this.减速01ToolStripMenuItem.Text = "减速0.1";
            this.减速01ToolStripMenuItem.Click += new EventHandler(this.减速01ToolStripMenuItem_Click);
            // 
            // 加速01ToolStripMenuItem
            // 
            this.加速01ToolStripMenuItem.Name = "加速01ToolStripMenuItem";
            this.加速01ToolStripMenuItem.Size = new Size(158, 22);
            this.加速01ToolStripMenuItem.Text = "加速0.1";
            this.加速01ToolStripMenuItem.Click += new EventHandler(this.加速01ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new Size(155, 6);
            // 
            // 缩放到150ToolStripMenuItem
            // 
            this.缩放到150ToolStripMenuItem.Name = "缩放到150ToolStripMenuItem";
            this.缩放到150ToolStripMenuItem.Size = new Size(158, 22);
            this.缩放到150ToolStripMenuItem.Text = "缩放到 150%";
            this.缩放到150ToolStripMenuItem.Click += new EventHandler(this.缩放到150ToolStripMenuItem_Click);
            // 
            // 缩放到200ToolStripMenuItem
            // 
            this.缩放到200ToolStripMenuItem.Name = "缩放到200ToolStripMenuItem";
            this.缩放到200ToolStripMenuItem.Size = new Size(158, 22);
            this.缩放到200ToolStripMenuItem.Text = "缩放到 200%";
            this.缩放到200ToolStripMenuItem.Click += new EventHandler(this.缩放到200ToolStripMenuItem_Click);
            // 
            // 缩放到100ToolStripMenuItem
            // 
            this.缩放到100ToolStripMenuItem.Name = "缩放到100ToolStripMenuItem";
            this.缩放到100ToolStripMenuItem.Size = new Size(158, 22);
            this.缩放到100ToolStripMenuItem.Text = "缩放到 100%";
            this.缩放到100ToolStripMenuItem.Click += new EventHandler(this.最佳观看尺寸ToolStripMenuItem_Click);
            // 
            // 缩放到50ToolStripMenuItem
            // 
            this.缩放到50ToolStripMenuItem.Name = "缩放到50ToolStripMenuItem";
            this.缩放到50ToolStripMenuItem.Size = new Size(158, 22);
            this.缩放到50ToolStripMenuItem.Text = "缩放到 50%";
            this.缩放到50ToolStripMenuItem.Click += new EventHandler(this.缩放到50ToolStripMenuItem_Click);
            // 
            // 缩放到最大可视化ToolStripMenuItem
            // 
            this.缩放到最大可视化ToolStripMenuItem.Name = "缩放到最大可视化ToolStripMenuItem";
            this.缩放到最大可视化ToolStripMenuItem.Size = new Size(158, 22);
            this.缩放到最大可视化ToolStripMenuItem.Text = "最大可视化尺寸";
            this.缩放到最大可视化ToolStripMenuItem.Click += new EventHandler(this.缩放到最大可视化ToolStripMenuItem_Click);
            // 
            // 刷新当前班级ToolStripMenuItem
            // 
            this.刷新当前班级ToolStripMenuItem.Name = "刷新当前班级ToolStripMenuItem";
            this.刷新当前班级ToolStripMenuItem.Size = new Size(146, 22);
            this.刷新当前班级ToolStripMenuItem.Text = "刷新当前班级";
            this.刷新当前班级ToolStripMenuItem.Click += new EventHandler(this.刷新当前班级ToolStripMenuItem_Click);
            // 
            // 清理缓存ToolStripMenuItem
            // 
            this.清理缓存ToolStripMenuItem.Name = "清理缓存ToolStripMenuItem";
            this.清理缓存ToolStripMenuItem.Size = new Size(146, 22);
            this.清理缓存ToolStripMenuItem.Text = "清理缓存";
            this.清理缓存ToolStripMenuItem.Click += new EventHandler(this.清理缓存ToolStripMenuItem_Click);
            // 
            // 选项设置ToolStripMenuItem
            // 
            this.选项设置ToolStripMenuItem.Name = "选项设置ToolStripMenuItem";
            this.选项设置ToolStripMenuItem.Size = new Size(146, 22);
            this.选项设置ToolStripMenuItem.Text = "选项设置";
            this.选项设置ToolStripMenuItem.Click += new EventHandler(this.选项设置ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new Size(143, 6);
            // 
            // 自动记忆进度ToolStripMenuItem
            // 
            this.自动记忆进度ToolStripMenuItem.Name = "自动记忆进度ToolStripMenuItem";
            this.自动记忆进度ToolStripMenuItem.Size = new Size(146, 22);
            this.自动记忆进度ToolStripMenuItem.Text = "自动记忆进度";
            this.自动记忆进度ToolStripMenuItem.Click += new EventHandler(this.自动记忆进度ToolStripMenuItem_Click);
            // 
            // 离线模式ToolStripMenuItem
            // 
            this.离线模式ToolStripMenuItem.Name = "离线模式ToolStripMenuItem";
            this.离线模式ToolStripMenuItem.Size = new Size(146, 22);
            this.离线模式ToolStripMenuItem.Text = "离线模式";
            this.离线模式ToolStripMenuItem.Click += new EventHandler(this.离线模式ToolStripMenuItem_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.我为什么离线ToolStripMenuItem,
            this.播放器日志ToolStripMenuItem,
            this.在线反馈ToolStripMenuItem,
            this.在线帮助ToolStripMenuItem,
            this.关于ToolStripMenuItem});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new Size(146, 22);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // 我为什么离线ToolStripMenuItem
            // 
            this.我为什么离线ToolStripMenuItem.Name = "我为什么离线ToolStripMenuItem";
            this.我为什么离线ToolStripMenuItem.Size = new Size(158, 22);
            this.我为什么离线ToolStripMenuItem.Text = "我为什么离线？";
            this.我为什么离线ToolStripMenuItem.Click += new EventHandler(this.我为什么离线ToolStripMenuItem_Click);
            // 
            // 播放器日志ToolStripMenuItem
            // 
            this.播放器日志ToolStripMenuItem.Name = "播放器日志ToolStripMenuItem";
            this.播放器日志ToolStripMenuItem.Size = new Size(158, 22);
            this.播放器日志ToolStripMenuItem.Text = "播放器日志";
            this.播放器日志ToolStripMenuItem.Click += new EventHandler(this.播放器日志ToolStripMenuItem_Click);
            // 
            // 在线帮助ToolStripMenuItem
            // 
            this.在线帮助ToolStripMenuItem.Name = "在线帮助ToolStripMenuItem";
            this.在线帮助ToolStripMenuItem.Size = new Size(158, 22);
            this.在线帮助ToolStripMenuItem.Text = "在线帮助";
            this.在线帮助ToolStripMenuItem.Click += new EventHandler(this.在线帮助ToolStripMenuItem_Click);
            // 
            // 在线反馈ToolStripMenuItem
            // 
            this.在线反馈ToolStripMenuItem.Name = "在线反馈ToolStripMenuItem";
            this.在线反馈ToolStripMenuItem.Size = new Size(158, 22);
            this.在线反馈ToolStripMenuItem.Text = "在线反馈";
            this.在线反馈ToolStripMenuItem.Click += new EventHandler(this.在线反馈ToolStripMenuItem_Click);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new Size(158, 22);
            this.关于ToolStripMenuItem.Text = "关于…";
            this.关于ToolStripMenuItem.Click += new EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // seekBar
            // 
            this.seekBar.BackColor = Color.Transparent;
            this.seekBar.BarInnerColor = Color.FromArgb(36, 179, 240);
            this.seekBar.BarOuterColor = Color.FromArgb(200, 250, 250, 250);
            this.seekBar.BarPenColor = Color.FromArgb(15, 160, 222);
            this.seekBar.Cursor = Cursors.Hand;
            this.seekBar.ElapsedInnerColor = Color.FromArgb(12, 133, 185);
            this.seekBar.ElapsedOuterColor = Color.FromArgb(200, 250, 250, 250);
            this.seekBar.Enabled = false;
            this.seekBar.EnableMouseWheel = false;
            this.seekBar.LargeChange = 5u;
            this.seekBar.Location = new Point(7, 177);
            this.seekBar.MouseEffects = false;
            this.seekBar.Name = "seekBar";
            this.seekBar.Size = new Size(190, 14);
            this.seekBar.SmallChange = 1u;
            this.seekBar.TabIndex = 11;
            this.seekBar.Text = "slider2";
            this.seekBar.ThumbInnerColor = Color.WhiteSmoke;
            this.seekBar.ThumbOuterColor = Color.FromArgb(200, 250, 250, 250);
            this.seekBar.ThumbPenColor = Color.FromArgb(16, 172, 238);
            this.seekBar.ThumbSize = new Size(9, 10);
            this.seekBar.Value = 50;
            this.seekBar.Scroll += new ScrollEventHandler(this.seekBar_Scroll);
            this.seekBar.MouseEnter += new EventHandler(this.seekBar_MouseEnter);
            // 
            // labTime
            // 
            this.labTime.AutoSize = true;
            this.labTime.BackColor = Color.Transparent;
            this.labTime.ForeColor = Color.Black;
            this.labTime.Location = new Point(1, 11);
            this.labTime.Name = "labTime";
            this.labTime.Size = new Size(107, 12);
            this.labTime.TabIndex = 18;
            this.labTime.Text = "00:00:00/00:00:00";
            // 
            // browser
            // 
            this.browser.AllowWebBrowserDrop = false;
            this.browser.ContextMenuStrip = this.menuBrowser;
            this.browser.Dock = DockStyle.Fill;
            this.browser.IsWebBrowserContextMenuEnabled = false;
            this.browser.Location = new Point(0, 0);
            this.browser.Margin = new Padding(0);
            this.browser.MinimumSize = new Size(20, 20);
            this.browser.Name = "browser";
            this.browser.ScriptErrorsSuppressed = true;
            this.browser.Size = new Size(709, 330);
            this.browser.TabIndex = 8;
            this.browser.WebBrowserShortcutsEnabled = false;
            this.browser.DragFile += this.browser_DragFile;
            this.browser.StartNavigate += new EventHandler<BrowserExtendedNavigatingEventArgs>(this.browser_StartNavigate);
            this.browser.StartNewWindow += new EventHandler<BrowserExtendedNavigatingEventArgs>(this.browser_StartNewWindow);
            // 
            // menuBrowser
            // 
            this.menuBrowser.Items.AddRange(new ToolStripItem[] {
            this.免费体验ToolStripMenuItem,
            this.在线模考ToolStripMenuItem,
            this.网络课程ToolStripMenuItem,
            this.转到网站ToolStripMenuItem});
            this.menuBrowser.Name = "menuBrowser";
            this.menuBrowser.Size = new Size(123, 92);
            this.menuBrowser.Opening += new CancelEventHandler(this.menuBrowser_Opening);
            // 
            // 免费体验ToolStripMenuItem
            // 
            this.免费体验ToolStripMenuItem.Name = "免费体验ToolStripMenuItem";
            this.免费体验ToolStripMenuItem.Size = new Size(122, 22);
            this.免费体验ToolStripMenuItem.Text = "免费体验";
            this.免费体验ToolStripMenuItem.Click += new EventHandler(this.免费体验ToolStripMenuItem_Click);
            // 
            // 在线模考ToolStripMenuItem
            // 
            this.在线模考ToolStripMenuItem.Name = "在线模考ToolStripMenuItem";
            this.在线模考ToolStripMenuItem.Size = new Size(122, 22);
            this.在线模考ToolStripMenuItem.Text = "在线模考";
            this.在线模考ToolStripMenuItem.Click += new EventHandler(this.打开Tag网址ToolStripMenuItem_Click);
            // 
            // 网络课程ToolStripMenuItem
            // 
            this.网络课程ToolStripMenuItem.Name = "网络课程ToolStripMenuItem";
            this.网络课程ToolStripMenuItem.Size = new Size(122, 22);
            this.网络课程ToolStripMenuItem.Text = "网络课程";
            this.网络课程ToolStripMenuItem.Click += new EventHandler(this.打开Tag网址ToolStripMenuItem_Click);
            // 
            // 转到网站ToolStripMenuItem
            // 
            this.转到网站ToolStripMenuItem.Name = "转到网站ToolStripMenuItem";
            this.转到网站ToolStripMenuItem.Size = new Size(122, 22);
            this.转到网站ToolStripMenuItem.Text = "转到网站";
            this.转到网站ToolStripMenuItem.Click += new EventHandler(this.打开Tag网址ToolStripMenuItem_Click);
            // 
            // tvNav
            // 
            this.tvNav.BackColor = Color.FromArgb(32, 33, 34);
            this.tvNav.BorderStyle = BorderStyle.None;
            this.tvNav.ColorBegin = Color.FromArgb(60, 60, 60);
            this.tvNav.ColorEnd = Color.FromArgb(43, 43, 43);
            this.tvNav.Dock = DockStyle.Fill;
            this.tvNav.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            this.tvNav.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tvNav.ForeColor = Color.FromArgb(168, 168, 168);
            this.tvNav.Indent = 12;
            this.tvNav.ItemHeight = 28;
            this.tvNav.Location = new Point(0, 0);
            this.tvNav.Name = "tvNav";
            this.tvNav.ParentFont = new Font("宋体", 13F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.tvNav.ShowLines = false;
            this.tvNav.ShowPlusMinus = false;
            this.tvNav.Size = new Size(280, 330);
            this.tvNav.TabIndex = 9;
            this.tvNav.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.tvNav_NodeMouseClick);
            this.tvNav.KeyUp += new KeyEventHandler(this.tvNav_KeyUp);
            // 
            // menuTvNode
            // 
            this.menuTvNode.Items.AddRange(new ToolStripItem[] {
            this.刷新本节点ToolStripMenuItem,
            this.toolStripMenuItem6,
            this.查看本节点mRowToolStripMenuItem,
            this.班级列表排序ToolStripMenuItem});
            this.menuTvNode.Name = "tvNavMenu";
            this.menuTvNode.Size = new Size(183, 76);
            this.menuTvNode.Opening += new CancelEventHandler(this.menuTvNode_Opening);
            // 
            // 刷新本节点ToolStripMenuItem
            // 
            this.刷新本节点ToolStripMenuItem.Name = "刷新本节点ToolStripMenuItem";
            this.刷新本节点ToolStripMenuItem.Size = new Size(182, 22);
            this.刷新本节点ToolStripMenuItem.Text = "刷新本节点";
            this.刷新本节点ToolStripMenuItem.Click += new EventHandler(this.刷新本节点ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new Size(179, 6);
            // 
            // 查看本节点mRowToolStripMenuItem
            // 
            this.查看本节点mRowToolStripMenuItem.Name = "查看本节点mRowToolStripMenuItem";
            this.查看本节点mRowToolStripMenuItem.Size = new Size(182, 22);
            this.查看本节点mRowToolStripMenuItem.Text = "查看本节点调试数据";
            this.查看本节点mRowToolStripMenuItem.Click += new EventHandler(this.查看本节点mRowToolStripMenuItem_Click);
            // 
            // 班级列表排序ToolStripMenuItem
            // 
            this.班级列表排序ToolStripMenuItem.Name = "班级列表排序ToolStripMenuItem";
            this.班级列表排序ToolStripMenuItem.Size = new Size(182, 22);
            this.班级列表排序ToolStripMenuItem.Text = "按班级名称降序";
            this.班级列表排序ToolStripMenuItem.Click += new EventHandler(this.班级列表排序ToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = Color.FromArgb(79, 79, 79);
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(4, 28);
            this.splitContainer1.Margin = new Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.browser);
            this.splitContainer1.Panel1MinSize = 220;
            this.splitContainer1.Panel2.Controls.Add(this.tvNav);
            this.splitContainer1.Size = new Size(993, 330);
            this.splitContainer1.SplitterDistance = 709;
            this.splitContainer1.TabIndex = 12;
            // 
            // btn静音切换
            // 
            this.btn静音切换.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btn静音切换.BackColor = Color.Transparent;
            this.btn静音切换.Cursor = Cursors.Hand;
            this.btn静音切换.Image = Properties.Resources.voice;
            this.btn静音切换.Location = new Point(480, 2);
            this.btn静音切换.Name = "btn静音切换";
            this.btn静音切换.Size = new Size(30, 30);
            this.btn静音切换.TabIndex = 22;
            this.btn静音切换.TabStop = false;
            this.toolTip.SetToolTip(this.btn静音切换, "静音切换");
            this.btn静音切换.Click += new EventHandler(this.btn静音切换_Click);
            this.btn静音切换.MouseEnter += new EventHandler(this.btn静音切换_MouseEnter);
            // 
            // btnFullScreen
            // 
            this.btnFullScreen.BackColor = Color.Transparent;
            this.btnFullScreen.Cursor = Cursors.Hand;
            this.btnFullScreen.Image = Properties.Resources.fullScreen;
            this.btnFullScreen.Location = new Point(145, 2);
            this.btnFullScreen.Name = "btnFullScreen";
            this.btnFullScreen.Size = new Size(30, 30);
            this.btnFullScreen.TabIndex = 21;
            this.btnFullScreen.TabStop = false;
            this.toolTip.SetToolTip(this.btnFullScreen, "全屏播放");
            this.btnFullScreen.Click += new EventHandler(this.全屏切换ToolStripMenuItem_Click);
            // 
            // loadingVideo
            // 
            this.loadingVideo.BackColor = Color.Black;
            this.loadingVideo.ContextMenuStrip = this.menu;
            this.loadingVideo.Image = Properties.Resources.Loading;
            this.loadingVideo.Location = new Point(21, 28);
            this.loadingVideo.Name = "loadingVideo";
            this.loadingVideo.Size = new Size(230, 144);
            this.loadingVideo.SizeMode = PictureBoxSizeMode.CenterImage;
            this.loadingVideo.TabIndex = 18;
            this.loadingVideo.TabStop = false;
            // 
            // bwTv
            // 
            this.bwTv.WorkerReportsProgress = true;
            this.bwTv.WorkerSupportsCancellation = true;
            this.bwTv.DoWork += new DoWorkEventHandler(this.bwTv_DoWork);
            this.bwTv.ProgressChanged += new ProgressChangedEventHandler(this.bwTv_ProgressChanged);
            this.bwTv.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwTv_RunWorkerCompleted);
            // 
            // bwBrowser
            // 
            this.bwBrowser.WorkerReportsProgress = true;
            this.bwBrowser.WorkerSupportsCancellation = true;
            this.bwBrowser.DoWork += new DoWorkEventHandler(this.bwBrowser_DoWork);
            this.bwBrowser.ProgressChanged += new ProgressChangedEventHandler(this.bwBrowser_ProgressChanged);
            this.bwBrowser.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwBrowser_RunWorkerCompleted);
            // 
            // menuTop
            // 
            this.menuTop.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.menuTop.BackColor = Color.Transparent;
            this.menuTop.Dock = DockStyle.None;
            this.menuTop.Items.AddRange(new ToolStripItem[] {
            this.菜单ToolStripMenuItem,
            this.登录ToolStripMenuItem1,
            this.注册ToolStripMenuItem1,
            this.会员中心ToolStripMenuItem});
            this.menuTop.Location = new Point(729, 3);
            this.menuTop.Name = "menuTop";
            this.menuTop.RightToLeft = RightToLeft.Yes;
            this.menuTop.Size = new Size(137, 24);
            this.menuTop.TabIndex = 14;
            this.menuTop.Text = "menuStrip1";
            // 
            // 菜单ToolStripMenuItem
            // 
            this.菜单ToolStripMenuItem.ForeColor = Color.Orange;
            this.菜单ToolStripMenuItem.Name = "菜单ToolStripMenuItem";
            this.菜单ToolStripMenuItem.Size = new Size(43, 20);
            this.菜单ToolStripMenuItem.Text = "菜单";
            this.菜单ToolStripMenuItem.Click += new EventHandler(this.菜单ToolStripMenuItem_Click);
            // 
            // 登录ToolStripMenuItem1
            // 
            this.登录ToolStripMenuItem1.ForeColor = Color.White;
            this.登录ToolStripMenuItem1.Name = "登录ToolStripMenuItem1";
            this.登录ToolStripMenuItem1.Size = new Size(43, 20);
            this.登录ToolStripMenuItem1.Text = "登录";
            this.登录ToolStripMenuItem1.Click += new EventHandler(this.登录ToolStripMenuItem_Click);
            // 
            // 注册ToolStripMenuItem1
            // 
            this.注册ToolStripMenuItem1.ForeColor = Color.White;
            this.注册ToolStripMenuItem1.Name = "注册ToolStripMenuItem1";
            this.注册ToolStripMenuItem1.Size = new Size(43, 20);
            this.注册ToolStripMenuItem1.Text = "注册";
            this.注册ToolStripMenuItem1.Click += new EventHandler(this.注册ToolStripMenuItem_Click);
            // 
            // 会员中心ToolStripMenuItem
            // 
            this.会员中心ToolStripMenuItem.ForeColor = Color.White;
            this.会员中心ToolStripMenuItem.Name = "会员中心ToolStripMenuItem";
            this.会员中心ToolStripMenuItem.Size = new Size(67, 20);
            this.会员中心ToolStripMenuItem.Text = "会员中心";
            this.会员中心ToolStripMenuItem.Visible = false;
            this.会员中心ToolStripMenuItem.Click += new EventHandler(this.会员中心ToolStripMenuItem_Click);
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = Color.Transparent;
            this.imgList.Images.SetKeyName(0, "palyNode.png");
            this.imgList.Images.SetKeyName(1, "palyNodeHover.png");
            // 
            // bwPlayer
            // 
            this.bwPlayer.WorkerReportsProgress = true;
            this.bwPlayer.WorkerSupportsCancellation = true;
            this.bwPlayer.DoWork += new DoWorkEventHandler(this.bwPlayer_DoWork);
            this.bwPlayer.ProgressChanged += new ProgressChangedEventHandler(this.bwPlayer_ProgressChanged);
            this.bwPlayer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwPlayer_RunWorkerCompleted);
            // 
            // voiceBar
            // 
            this.voiceBar.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.voiceBar.BackColor = Color.Transparent;
            this.voiceBar.BarInnerColor = Color.FromArgb(36, 179, 240);
            this.voiceBar.BarOuterColor = Color.FromArgb(200, 250, 250, 250);
            this.voiceBar.BarPenColor = Color.FromArgb(15, 160, 222);
            this.voiceBar.Cursor = Cursors.Hand;
            this.voiceBar.ElapsedInnerColor = Color.FromArgb(12, 133, 185);
            this.voiceBar.ElapsedOuterColor = Color.FromArgb(200, 250, 250, 250);
            this.voiceBar.EnableMouseWheel = false;
            this.voiceBar.LargeChange = 10u;
            this.voiceBar.Location = new Point(512, 10);
            this.voiceBar.MouseEffects = false;
            this.voiceBar.Name = "voiceBar";
            this.voiceBar.Size = new Size(45, 14);
            this.voiceBar.SmallChange = 1u;
            this.voiceBar.TabIndex = 11;
            this.voiceBar.Text = "音量调节";
            this.voiceBar.ThumbInnerColor = Color.WhiteSmoke;
            this.voiceBar.ThumbOuterColor = Color.FromArgb(200, 250, 250, 250);
            this.voiceBar.ThumbPenColor = Color.FromArgb(16, 172, 238);
            this.voiceBar.ThumbSize = new Size(9, 10);
            this.voiceBar.Value = 67;
            this.voiceBar.Visible = false;
            this.voiceBar.ScrollEnd += new ScrollEventHandler(this.voiceBar_ScrollEnd);
            // 
            // panelPlayerBottom
            // 
            this.panelPlayerBottom.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.panelPlayerBottom.BackColor = Color.Transparent;
            this.panelPlayerBottom.Controls.Add(this.btnOnlineVideoType);
            this.panelPlayerBottom.Controls.Add(this.btnDownLoad);
            this.panelPlayerBottom.Controls.Add(this.labelEx2);
            this.panelPlayerBottom.Controls.Add(this.cbxPlaySpeed);
            this.panelPlayerBottom.Controls.Add(this.btn下一讲);
            this.panelPlayerBottom.Controls.Add(this.btn上一讲);
            this.panelPlayerBottom.Controls.Add(this.btn最佳视频尺寸);
            this.panelPlayerBottom.Controls.Add(this.voiceBar);
            this.panelPlayerBottom.Controls.Add(this.labTime);
            this.panelPlayerBottom.Controls.Add(this.btnFullScreen);
            this.panelPlayerBottom.Controls.Add(this.btn静音切换);
            this.panelPlayerBottom.Controls.Add(this.btn播放或暂停);
            this.panelPlayerBottom.Location = new Point(304, 373);
            this.panelPlayerBottom.Name = "panelPlayerBottom";
            this.panelPlayerBottom.Size = new Size(570, 34);
            this.panelPlayerBottom.TabIndex = 23;
            this.panelPlayerBottom.MouseMove += new MouseEventHandler(this.panelPlayerBottom_MouseMove);
            // 
            // btnOnlineVideoType
            // 
            this.btnOnlineVideoType.AutoSize = true;
            this.btnOnlineVideoType.BackColor = Color.Transparent;
            this.btnOnlineVideoType.Cursor = Cursors.Hand;
            this.btnOnlineVideoType.ForeColor = Color.White;
            this.btnOnlineVideoType.Location = new Point(299, 11);
            this.btnOnlineVideoType.Name = "btnOnlineVideoType";
            this.btnOnlineVideoType.Size = new Size(53, 12);
            this.btnOnlineVideoType.TabIndex = 31;
            this.btnOnlineVideoType.Text = "在线流畅";
            this.toolTip.SetToolTip(this.btnOnlineVideoType, "1、点击切换在线视频的清晰度；\r\n2、切换后将在播放下一个在线视频时生效！");
            this.btnOnlineVideoType.Click += new EventHandler(this.btnOnlineVideoType_Click);
            // 
            // btnDownLoad
            // 
            this.btnDownLoad.AutoSize = true;
            this.btnDownLoad.BackColor = Color.Transparent;
            this.btnDownLoad.Cursor = Cursors.Hand;
            this.btnDownLoad.Enabled = false;
            this.btnDownLoad.ForeColor = Color.White;
            this.btnDownLoad.Location = new Point(361, 11);
            this.btnDownLoad.Name = "btnDownLoad";
            this.btnDownLoad.Size = new Size(29, 12);
            this.btnDownLoad.TabIndex = 30;
            this.btnDownLoad.Text = "下载";
            this.btnDownLoad.Click += new EventHandler(this.btnDownLoad_Click);
            // 
            // labelEx2
            // 
            this.labelEx2.AutoSize = true;
            this.labelEx2.BackColor = Color.Transparent;
            this.labelEx2.ForeColor = Color.Black;
            this.labelEx2.Location = new Point(397, 11);
            this.labelEx2.Name = "labelEx2";
            this.labelEx2.Size = new Size(29, 12);
            this.labelEx2.TabIndex = 29;
            this.labelEx2.Text = "语速";
            // 
            // cbxPlaySpeed
            // 
            this.cbxPlaySpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxPlaySpeed.FormattingEnabled = true;
            this.cbxPlaySpeed.Items.AddRange(new object[] {
            "0.9",
            "1.0",
            "1.1",
            "1.2",
            "1.5",
            "1.8"});
            this.cbxPlaySpeed.Location = new Point(430, 7);
            this.cbxPlaySpeed.Name = "cbxPlaySpeed";
            this.cbxPlaySpeed.Size = new Size(45, 20);
            this.cbxPlaySpeed.TabIndex = 27;
            this.cbxPlaySpeed.SelectedIndexChanged += new EventHandler(this.cbxPlaySpeed_SelectedIndexChanged);
            // 
            // btn下一讲
            // 
            this.btn下一讲.AutoSize = true;
            this.btn下一讲.BackColor = Color.Transparent;
            this.btn下一讲.Cursor = Cursors.Hand;
            this.btn下一讲.ForeColor = Color.White;
            this.btn下一讲.Location = new Point(263, 11);
            this.btn下一讲.Name = "btn下一讲";
            this.btn下一讲.Size = new Size(29, 12);
            this.btn下一讲.TabIndex = 25;
            this.btn下一讲.TabStop = true;
            this.btn下一讲.Text = "下讲";
            this.btn下一讲.Click += new EventHandler(this.btn下一讲_Click);
            // 
            // btn上一讲
            // 
            this.btn上一讲.AutoSize = true;
            this.btn上一讲.BackColor = Color.Transparent;
            this.btn上一讲.Cursor = Cursors.Hand;
            this.btn上一讲.ForeColor = Color.White;
            this.btn上一讲.Location = new Point(227, 11);
            this.btn上一讲.Name = "btn上一讲";
            this.btn上一讲.Size = new Size(29, 12);
            this.btn上一讲.TabIndex = 26;
            this.btn上一讲.Text = "上讲";
            this.btn上一讲.Click += new EventHandler(this.btn上一讲_Click);
            // 
            // btn最佳视频尺寸
            // 
            this.btn最佳视频尺寸.AutoSize = true;
            this.btn最佳视频尺寸.BackColor = Color.Transparent;
            this.btn最佳视频尺寸.Cursor = Cursors.Hand;
            this.btn最佳视频尺寸.ForeColor = Color.White;
            this.btn最佳视频尺寸.Location = new Point(179, 11);
            this.btn最佳视频尺寸.Name = "btn最佳视频尺寸";
            this.btn最佳视频尺寸.Size = new Size(41, 12);
            this.btn最佳视频尺寸.TabIndex = 24;
            this.btn最佳视频尺寸.TabStop = true;
            this.btn最佳视频尺寸.Text = "原尺寸";
            this.btn最佳视频尺寸.Click += new EventHandler(this.最佳观看尺寸ToolStripMenuItem_Click);
            // 
            // btn播放或暂停
            // 
            this.btn播放或暂停.Cursor = Cursors.Hand;
            this.btn播放或暂停.Image = ((Image)(resources.GetObject("btn播放或暂停.Image")));
            this.btn播放或暂停.IsPaused = false;
            this.btn播放或暂停.Location = new Point(112, 2);
            this.btn播放或暂停.Name = "btn播放或暂停";
            this.btn播放或暂停.Size = new Size(30, 30);
            this.btn播放或暂停.TabIndex = 2;
            this.btn播放或暂停.TabStop = false;
            this.toolTip.SetToolTip(this.btn播放或暂停, "暂停");
            this.btn播放或暂停.Click += new EventHandler(this.暂停播放ToolStripMenuItem_Click);
            // 
            // cbxClassVer
            // 
            this.cbxClassVer.Anchor = AnchorStyles.Bottom;
            this.cbxClassVer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxClassVer.Enabled = false;
            this.cbxClassVer.Items.AddRange(new object[] {
            "---[切换老师或年份]"});
            this.cbxClassVer.Location = new Point(202, 381);
            this.cbxClassVer.MaxDropDownItems = 100;
            this.cbxClassVer.Name = "cbxClassVer";
            this.cbxClassVer.Size = new Size(95, 20);
            this.cbxClassVer.TabIndex = 38;
            this.toolTip.SetToolTip(this.cbxClassVer, "选择一项以改变班级");
            this.cbxClassVer.DropDown += new EventHandler(this.cbxClassVer_DropDown);
            this.cbxClassVer.SelectedIndexChanged += new EventHandler(this.cbxClassVer_SelectedIndexChanged);
            // 
            // btn前进
            // 
            this.btn前进.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btn前进.AutoSize = true;
            this.btn前进.BackColor = Color.Transparent;
            this.btn前进.Cursor = Cursors.Hand;
            this.btn前进.ForeColor = Color.White;
            this.btn前进.Location = new Point(42, 385);
            this.btn前进.Name = "btn前进";
            this.btn前进.Size = new Size(29, 12);
            this.btn前进.TabIndex = 37;
            this.btn前进.Text = "前进";
            this.btn前进.Click += new EventHandler(this.btn前进_Click);
            // 
            // btn后退
            // 
            this.btn后退.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btn后退.AutoSize = true;
            this.btn后退.BackColor = Color.Transparent;
            this.btn后退.Cursor = Cursors.Hand;
            this.btn后退.ForeColor = Color.White;
            this.btn后退.Location = new Point(7, 385);
            this.btn后退.Name = "btn后退";
            this.btn后退.Size = new Size(29, 12);
            this.btn后退.TabIndex = 36;
            this.btn后退.Text = "后退";
            this.btn后退.Click += new EventHandler(this.btn后退_Click);
            // 
            // btn批量下载
            // 
            this.btn批量下载.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btn批量下载.AutoSize = true;
            this.btn批量下载.BackColor = Color.Transparent;
            this.btn批量下载.Cursor = Cursors.Hand;
            this.btn批量下载.Enabled = false;
            this.btn批量下载.ForeColor = Color.White;
            this.btn批量下载.Location = new Point(143, 385);
            this.btn批量下载.Name = "btn批量下载";
            this.btn批量下载.Size = new Size(53, 12);
            this.btn批量下载.TabIndex = 35;
            this.btn批量下载.Text = "下载所有";
            this.btn批量下载.Click += new EventHandler(this.btn批量下载_Click);
            // 
            // btnTo下载器
            // 
            this.btnTo下载器.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnTo下载器.AutoSize = true;
            this.btnTo下载器.BackColor = Color.Transparent;
            this.btnTo下载器.Cursor = Cursors.Hand;
            this.btnTo下载器.ForeColor = Color.White;
            this.btnTo下载器.Location = new Point(953, 385);
            this.btnTo下载器.Name = "btnTo下载器";
            this.btnTo下载器.Size = new Size(41, 12);
            this.btnTo下载器.TabIndex = 33;
            this.btnTo下载器.Text = "下载器";
            this.btnTo下载器.Click += new EventHandler(this.btnTo下载器_Click);
            // 
            // btnTo浏览器
            // 
            this.btnTo浏览器.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnTo浏览器.AutoSize = true;
            this.btnTo浏览器.BackColor = Color.Transparent;
            this.btnTo浏览器.Cursor = Cursors.Hand;
            this.btnTo浏览器.ForeColor = Color.White;
            this.btnTo浏览器.Location = new Point(883, 385);
            this.btnTo浏览器.Name = "btnTo浏览器";
            this.btnTo浏览器.Size = new Size(29, 12);
            this.btnTo浏览器.TabIndex = 33;
            this.btnTo浏览器.Text = "选课";
            this.btnTo浏览器.Click += new EventHandler(this.btnTo浏览器_Click);
            // 
            // btnTo播放器
            // 
            this.btnTo播放器.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnTo播放器.AutoSize = true;
            this.btnTo播放器.BackColor = Color.Transparent;
            this.btnTo播放器.Cursor = Cursors.Hand;
            this.btnTo播放器.ForeColor = Color.White;
            this.btnTo播放器.Location = new Point(918, 385);
            this.btnTo播放器.Name = "btnTo播放器";
            this.btnTo播放器.Size = new Size(29, 12);
            this.btnTo播放器.TabIndex = 33;
            this.btnTo播放器.Text = "观看";
            this.btnTo播放器.Click += new EventHandler(this.btnTo播放器_Click);
            // 
            // btnSpeedFast
            // 
            this.btnSpeedFast.BackColor = Color.Transparent;
            this.btnSpeedFast.HoverImage = Properties.Resources.ArrowRHover;
            this.btnSpeedFast.Image = Properties.Resources.ArrowR;
            this.btnSpeedFast.Location = new Point(158, 92);
            this.btnSpeedFast.Name = "btnSpeedFast";
            this.btnSpeedFast.Size = new Size(14, 12);
            this.btnSpeedFast.TabIndex = 24;
            this.btnSpeedFast.TabStop = false;
            this.toolTip.SetToolTip(this.btnSpeedFast, "左键单击：加速10%\r\n右键单击：恢复原速");
            this.btnSpeedFast.MouseClick += new MouseEventHandler(this.btnSpeedFast_MouseClick);
            // 
            // btnSpeedSlow
            // 
            this.btnSpeedSlow.BackColor = Color.Transparent;
            this.btnSpeedSlow.HoverImage = Properties.Resources.ArrowLHover;
            this.btnSpeedSlow.Image = Properties.Resources.ArrowL;
            this.btnSpeedSlow.Location = new Point(159, 75);
            this.btnSpeedSlow.Name = "btnSpeedSlow";
            this.btnSpeedSlow.Size = new Size(14, 12);
            this.btnSpeedSlow.TabIndex = 24;
            this.btnSpeedSlow.TabStop = false;
            this.toolTip.SetToolTip(this.btnSpeedSlow, "左键单击：减速10%\r\n右键单击：恢复原速");
            this.btnSpeedSlow.MouseClick += new MouseEventHandler(this.btnSpeedSlow_MouseClick);
            // 
            // downloadList1
            // 
            this.downloadList1.ClipboardMonitorEnabled = false;
            this.downloadList1.Location = new Point(231, 178);
            this.downloadList1.Name = "downloadList1";
            this.downloadList1.Size = new Size(253, 131);
            this.downloadList1.TabIndex = 30;
            this.downloadList1.Visible = false;
            // 
            // btnIndexPage
            // 
            this.btnIndexPage.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnIndexPage.AutoSize = true;
            this.btnIndexPage.BackColor = Color.Transparent;
            this.btnIndexPage.Cursor = Cursors.Hand;
            this.btnIndexPage.ForeColor = Color.White;
            this.btnIndexPage.Location = new Point(84, 385);
            this.btnIndexPage.Name = "btnIndexPage";
            this.btnIndexPage.Size = new Size(53, 12);
            this.btnIndexPage.TabIndex = 27;
            this.btnIndexPage.Text = "选择考试";
            this.btnIndexPage.Click += new EventHandler(this.导航到免费视听选择页面ToolStripMenuItem_Click);
            // 
            // playSpeed
            // 
            this.playSpeed.DecimalPlaces = 1;
            this.playSpeed.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.playSpeed.Location = new Point(93, 59);
            this.playSpeed.Maximum = new decimal(new int[] {
            40,
            0,
            0,
            65536});
            this.playSpeed.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.playSpeed.Name = "playSpeed";
            this.playSpeed.ReadOnly = true;
            this.playSpeed.Size = new Size(44, 21);
            this.playSpeed.TabIndex = 20;
            this.playSpeed.TabStop = false;
            this.playSpeed.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.playSpeed.Visible = false;
            this.playSpeed.ValueChanged += new EventHandler(this.playSpeed_ValueChanged);
            // 
            // frmMain
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1001, 413);
            this.Controls.Add(this.cbxClassVer);
            this.Controls.Add(this.btn前进);
            this.Controls.Add(this.btn后退);
            this.Controls.Add(this.btn批量下载);
            this.Controls.Add(this.btnTo下载器);
            this.Controls.Add(this.btnTo浏览器);
            this.Controls.Add(this.btnTo播放器);
            this.Controls.Add(this.btnSpeedFast);
            this.Controls.Add(this.btnSpeedSlow);
            this.Controls.Add(this.downloadList1);
            this.Controls.Add(this.btnIndexPage);
            this.Controls.Add(this.panelPlayerBottom);
            this.Controls.Add(this.videoPanel);
            this.Controls.Add(this.playSpeed);
            this.Controls.Add(this.loadingVideo);
            this.Controls.Add(this.seekBar);
            this.Controls.Add(this.menuTop);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.themeEdit1);
            this.HelpButtonToolTipText = "更多菜单项…";
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuTop;
            this.MinimumClientSize = new Size(862, 168);
            this.MinimumSize = new Size(870, 200);
            this.Name = "frmMain";
            this.Padding = new Padding(0, 0, 0, 51);
            this.Text = "233网校播放器";
            this.HelpButtonClicked += new CancelEventHandler(this.frmMain_HelpButtonClicked);
            this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new EventHandler(this.frmMain_Load);
            this.DragDrop += new DragEventHandler(this.frmMain_DragDrop);
            this.DragEnter += new DragEventHandler(this.frmMain_DragEnter);
            this.KeyDown += new KeyEventHandler(this.frmMain_KeyDown);
            this.Resize += new EventHandler(this.frmMain_Resize);
            this.menu.ResumeLayout(false);
            this.menuBrowser.ResumeLayout(false);
            this.menuTvNode.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btn静音切换)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnFullScreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loadingVideo)).EndInit();
            this.menuTop.ResumeLayout(false);
            this.menuTop.PerformLayout();
            this.panelPlayerBottom.ResumeLayout(false);
            this.panelPlayerBottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btn播放或暂停)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSpeedFast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSpeedSlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.playSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ThemeEdit themeEdit1;
        private Panel videoPanel;
        /// <summary>
        /// Value and Maximum are whole seconds of the current file.
        /// </summary>
        private Slider seekBar;
        private LabelEx labTime;
        private ContextMenuStrip menu;
        private ToolStripMenuItem 打开文件ToolStripMenuItem;
        private ToolStripMenuItem 打开URLToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItemHrLine;
        private ToolStripSeparator toolStripMenuItemHrLine2;
        private ToolStripMenuItem 全屏切换ToolStripMenuItem;
        private ToolStripMenuItem 最佳观看尺寸ToolStripMenuItem;
        private ExtendedWebBrowser browser;
        private TreeViewEx tvNav;
        private ToolStripMenuItem 登录ToolStripMenuItem;
        private ToolStripMenuItem 注册ToolStripMenuItem;
        private ContextMenuStrip menuTvNode;
        private ToolStripMenuItem 刷新本节点ToolStripMenuItem;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Builds the class tree; its progress events carry a user name paired with a node.
        /// </summary>
        private BackgroundWorker bwTv;
        /// <summary>
        /// Loads version data and builds the video list page; cancelling it restarts loading for
        /// ClassNode.
        /// </summary>
        private BackgroundWorker bwBrowser;
        private MenuStrip menuTop;
        private ToolStripMenuItem 注册ToolStripMenuItem1;
        private ToolStripMenuItem 登录ToolStripMenuItem1;
        private ToolStripMenuItem 菜单ToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem 播放控制ToolStripMenuItem;
        private ToolStripMenuItem 原速播放ToolStripMenuItem;
        private ToolStripMenuItem 减速01ToolStripMenuItem;
        private ToolStripMenuItem 加速01ToolStripMenuItem;
        private ToolStripMenuItem 暂停播放ToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ImageList imgList;
        /// <summary>
        /// Shown in the loading view at the same place as videoPanel.
        /// </summary>
        private PictureBox loadingVideo;
        /// <summary>
        /// Prepares files for the player; while busy, new requests wait in nextOpen.
        /// </summary>
        private BackgroundWorker bwPlayer;
        private playOrPauseBtn btn播放或暂停;
        /// <summary>
        /// Hidden control that holds the playback speed; each change goes to mpv.Speed.
        /// </summary>
        private PlaySpeed playSpeed;
        private PictureBox btn静音切换;
        private PictureBox btnFullScreen;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem 缩放到150ToolStripMenuItem;
        private ToolStripMenuItem 缩放到200ToolStripMenuItem;
        private ToolStripMenuItem 缩放到100ToolStripMenuItem;
        private ToolStripMenuItem 缩放到最大可视化ToolStripMenuItem;
        private ToolStripMenuItem 缩放到50ToolStripMenuItem;
        /// <summary>
        /// Shown on hover over the mute button; its value is saved on exit as the volume setting.
        /// </summary>
        private Slider voiceBar;
        private Panel panelPlayerBottom;
        private HoverBtn btnSpeedSlow;
        private HoverBtn btnSpeedFast;
        private ContextMenuStrip menuBrowser;
        private ToolStripMenuItem 免费体验ToolStripMenuItem;
        private ToolStripMenuItem 在线模考ToolStripMenuItem;
        private ToolStripMenuItem 网络课程ToolStripMenuItem;
        private LinkBtn btn最佳视频尺寸;
        private LinkBtn btn下一讲;
        private LinkBtn btn上一讲;
        private ToolStripMenuItem 转到网站ToolStripMenuItem;
        private ToolStripMenuItem 清理缓存ToolStripMenuItem;
        private LabelEx labelEx2;
        private ComboBox cbxPlaySpeed;
        private LinkBtn btnIndexPage;
        private DownloadList downloadList1;
        private LinkBtn btnDownLoad;
        private LinkBtn btnTo播放器;
        private LinkBtn btnTo浏览器;
        private LinkBtn btnTo下载器;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem 停止ToolStripMenuItem;
        private ToolStripMenuItem 会员中心ToolStripMenuItem;
        private LinkBtn btn批量下载;
        private LinkBtn btn后退;
        private LinkBtn btn前进;
        private ToolStripMenuItem 选项设置ToolStripMenuItem;
        private ToolStripMenuItem 班级列表排序ToolStripMenuItem;
        private ToolStripMenuItem 查看本节点mRowToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem 帮助ToolStripMenuItem;
        private ToolStripMenuItem 在线帮助ToolStripMenuItem;
        private ToolStripMenuItem 播放器日志ToolStripMenuItem;
        private ToolStripMenuItem 关于ToolStripMenuItem;
        private ToolStripMenuItem 我为什么离线ToolStripMenuItem;
        private ToolStripMenuItem 在线反馈ToolStripMenuItem;
        private ToolStripMenuItem 刷新当前班级ToolStripMenuItem;
        /// <summary>
        /// Item indexes are the keys of VideoPlayerHelper.current.dicClassVer.
        /// </summary>
        private ComboBox cbxClassVer;
        private ToolStripMenuItem 离线模式ToolStripMenuItem;
        private LinkBtn btnOnlineVideoType;
        private ToolStripMenuItem 自动记忆进度ToolStripMenuItem;
        #endregion
    }
    #endregion
}
