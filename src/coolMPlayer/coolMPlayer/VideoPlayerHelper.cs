/*
 * Supports a course-video desktop player. Video records are cached as JSON in a lazily opened
 * RaptorDB string store, and GetVideoJson returns a video or its neighbour from the selected
 * class's ID list. Video URLs are rewritten onto a chosen or fastest-pinging mirror host and
 * quality. The file also persists player settings through the app config, handles login,
 * registration markers and info uploads to the server, and supplies TreeView and
 * control-visibility helpers plus a single-instance application wrapper. Shared selection state
 * lives in the nested static class current: GetVideoJson reads its class ID list and current
 * video, so that state must be filled before navigating.
 */
using System;
using System.Net;
using System.Web;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;

using System.Data.Cool;
using System.Drawing;
using System.Data.Cool.Coding;
using Microsoft.VisualBasic.ApplicationServices;
using RaptorDB;

namespace coolMPlayer
{
    public static class VideoPlayerHelper
    {
        internal const string 当前版本日期 = "2015-02-11";
        internal const string const客服热线 = "233网校播放器 [客服热线：4000-123-456]";
        internal const string const播放器官网链接 = "http://www.vendor.example/about/help/player/";
        internal const string const意见反馈链接 = "http://bbs.vendor.example/read-htm-tid-772740.html";
        internal const string const会员中心链接 = "http://wx.vendor.example/search/UserCenter/";
        internal const string const会员注册链接 = "http://wx.vendor.example/search/register/";
        internal const string const用户协议链接 = "http://wx.vendor.example/search/UserCenter/agreement.asp";
        internal const string const233免费节点Name = "FreeNodeByDev";
        internal const string const视频录制中 = "该班级视频录制中，请尝试切换老师或年份…";
        internal const string const缓存后缀 = ".zj1";
        internal const string const缓存后缀x = "*.zj1";
        /// <summary>
        /// Backing field for db, created on the first read of that property and kept for the life
        /// of the process.
        /// </summary>
        private static RaptorDBString _db;

        #region ====static method====
        /// <summary>
        /// toplay 0 returns the requested video's own JSON, 1 the next video in current.banjiIDs
        /// and any other value the previous one. Example: banjiIDs [5,9,12], video 9, toplay 1
        /// gives index 2, so the JSON stored for 12 is returned. For video 12 with toplay 1, index
        /// 3 is out of range, so the result is null. When banjiIDs is null or empty, the video's
        /// own JSON is returned whatever toplay is.
        /// </summary>
        internal static string GetVideoJson(long videoID, int toplay = 0)
        {
            string json = null;
            VideoInfo cSP = null;
            if (current.shipin != null && videoID == current.shipin.ID)
            {
                // The video currently playing is served from memory, so it does not need to be in
                // the store; a fresh copy is serialized instead of the shared instance.
                cSP = current.shipin.Copy();
                json = cSP.ToString();
            }
            else if (db.Get(videoID, out json))
            {
                cSP = new VideoInfo();
                cSP.Set(json);
            }
            if (cSP != null)
            {
                if (toplay == 0) return json;
                if (current.banjiIDs != null && current.banjiIDs.Count > 0)
                {
                    // IndexOf gives -1 when the video is not in the class list, so "next" then
                    // lands on the first ID and "previous" on index -2, which yields no ID.
                    string j = null; int i = current.banjiIDs.IndexOf(cSP.ID); int idx; long id = 0;
                    if (toplay == 1)
                    {
                        idx = i + 1;
                        if (idx < current.banjiIDs.Count) id = current.banjiIDs[idx];
                    }
                    else
                    {
                        idx = i - 1;
                        if (idx > -1) id = current.banjiIDs[idx];
                    }
                    // id stays 0 when there is no neighbour, and a neighbour is only returned if
                    // its JSON is already in the store; otherwise navigation yields null.
                    if (id > 0 && db.Get(id, out j)) return j;
                    else return null;
                }
            }
            return json;
        }

        

        #endregion

        #region ==数据库与config配置==
        /// <summary>
        /// The path is recomputed on every read, but the store is opened only once, so later reads
        /// reuse the first store even if the computed path would differ.
        /// </summary>
        internal static RaptorDBString db
        {
            get
            {
                string full = cStatic.GetTempFileName("bfqCfg2", '0', null, false, true, true);
                if (_db == null)
                    _db = new RaptorDBString(full, true);
                return _db;
            }
        }
        /// <summary>
        /// The key is the enum member name, or "rapKey_name" when rapKey is given: rapKey 42 with
        /// Duration stores under "42_Duration". dbGet builds the same key, so reads must pass the
        /// same rapKey as the write.
        /// </summary>
        internal static void dbSet(enumRap k, object value, object rapKey = null)
        {
            db.Set(cStatic.IsNullOrWhiteSpace(rapKey) ? k.ToString() : rapKey + "_" + k.ToString(), value);
        }

        internal static T dbGet<T>(enumRap k, T defaultValue = default(T), object rapKey = null)
        {
            return db.Get<T>(cStatic.IsNullOrWhiteSpace(rapKey) ? k.ToString() : rapKey + "_" + k.ToString(), defaultValue);
        }

        /// <summary>
        /// A thin wrapper over string.Format for building rapKey values.
        /// </summary>
        public static string getRapKey(string format, params object[] args)
        {
            return string.Format(format, args);
        }
        #endregion
        #region ==F4vFast==
        private static readonly Regex regexF4vServer = new Regex(@"(?<=http\://)\d*f4v.vendor.example(?=/)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches the quality segment (liuchang, gaoqing or chaoqing) just before ".mp4", so the
        /// quality can be replaced without touching the rest of the path.
        /// </summary>
        private static readonly Regex regexVideoType = new Regex(@"(?<=/)(liuchang|gaoqing|chaoqing)(?=.mp4)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches the "?j=digits" tick suffix that getF4vUrl appends, so an old suffix is removed
        /// before a new one is added.
        /// </summary>
        private static readonly Regex regexUrl后缀时间戳 = new Regex(@"\?j=\d*", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Returns an empty string for a blank url. Local file paths come back unchanged once any
        /// tick suffix is stripped. Remote URLs get the host replaced (by hostOut, or by the
        /// fastest mirror from F4vFast when hostOut is blank), the quality segment replaced, and a
        /// fresh "?j=" tick suffix when the result ends in ".mp4". Example:
        /// ".../3&lt;host&gt;/a/b/liuchang.mp4?j=1" with 高清 and mirror 5 becomes
        /// ".../5&lt;host&gt;/a/b/gaoqing.mp4?j=&lt;ticks&gt;".
        /// </summary>
        internal static string getF4vUrl(string url, enum视频版本 verOut, string hostOut = null)
        {
            if (cStatic.IsNullOrWhiteSpace(url)) return string.Empty;
            url = regexUrl后缀时间戳.Replace(url,string.Empty);
            // Stripping the suffix first is needed; otherwise a local path carrying "?j=" would
            // fail the existence check.
            if (File.Exists(url)) return url;
            string ver;
            switch (verOut)
            {
                case enum视频版本.高清:
                    ver = "gaoqing"; break;
                case enum视频版本.超清:
                    ver = "chaoqing"; break;
                // 流畅 and 手机版 both fall here, so the mobile version maps to the liuchang file.
                default:
                    ver = "liuchang"; break;
            }
            // A blank hostOut triggers F4vFast, which pings up to eleven hosts one after another,
            // so this call can block for several seconds.
            string u = regexVideoType.Replace(regexF4vServer.Replace(url, cStatic.IsNullOrWhiteSpace(hostOut) ? F4vFast.Key : hostOut), ver);
            return u.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)?
                cStatic.Concat(u, "?j=",cStatic.TickCount):u;
        }
        internal static string getF4vUrl(string url, int verOut, int videoServerIndex)
        {
            // videoServerIndex 0 leaves host null, so the fastest mirror is measured. 1 to 10
            // picks that numbered mirror, and any other value picks the unnumbered host. verOut 1
            // means 高清, 2 means 超清 and anything else means 流畅.
            string host = videoServerIndex == 0 ? null : videoServerIndex > 0 && videoServerIndex < 11 ? videoServerIndex + "f4v.vendor.example" : "f4v.vendor.example";
            return getF4vUrl(url, verOut == 1 ? enum视频版本.高清 : (verOut == 2) ? enum视频版本.超清:enum视频版本.流畅, host);
        }
        /// <summary>
        /// Pings the unnumbered host, then mirrors 1 to 10, each with an 800 ms timeout, and
        /// returns the host with the lowest time together with that time. A mirror replaces the
        /// current best only when strictly faster, so ties keep the earlier host. If no ping gives
        /// a time below int.MaxValue, the unnumbered host is returned paired with int.MaxValue.
        /// </summary>
        internal static KeyValuePair<string, long> F4vFast
        {
            get
            {
                string host = "f4v.vendor.example", vHost = host;
                long lvHost = cStatic.Ping(host, 800), l = int.MaxValue;
                if (lvHost < int.MaxValue) { l = lvHost; }
                for (int i = 1; i < 11; i++)
                {
                    host = i + "f4v.vendor.example";
                    lvHost = cStatic.Ping(host, 800);
                    if (lvHost < l) { vHost = host; l = lvHost; }
                }
                return new KeyValuePair<string,long>(vHost,l);
            }
        }
        #endregion
        #region ==UI==
        /// <summary>
        /// Application folder with forward slashes plus "template/", so it can be used as a path
        /// inside the HTML template.
        /// </summary>
        internal static string cssImgPath = AppDomain.CurrentDomain.BaseDirectory.Replace(@"\", "/") + @"template/";
        /// <summary>
        /// The placeholder for the image/CSS path is filled once at type initialization; the
        /// video-list placeholder is left for GetHtmlMsg and other callers.
        /// </summary>
        internal static readonly string htmlVideoList = Properties.Resources.template.Replace(@"<$$cssImgPath$$>", cssImgPath);
        internal static readonly Uri UriIndex = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"template/index.html"));
        /// <summary>
        /// Puts msg into the template's video-list slot as a large div. When msgType is not blank
        /// it is prefixed in 【】 brackets, and canBack adds a clickable line that runs
        /// window.history.back().
        /// </summary>
        internal static string GetHtmlMsg(string msg, bool canBack, string msgType)
        {
            bool withType = !cStatic.IsNullOrWhiteSpace(msgType);
            return VideoPlayerHelper.htmlVideoList.
                Replace(@"<$$VideoList$$>", cStatic.Concat(@"<div class=""opt"" style=""font-size:24px;"">", withType ? "【" : null, withType ? msgType : null, withType ? "】：" : null, msg, @"</div>", canBack ? @"<div class=""opt"" style=""font-size:20px;cursor:pointer;"" onclick=""window.history.back();"">点击返回</div>" : null));
        }

        /// <summary>
        /// Initial form size from app settings fW and fH, defaulting to 1000 by 600; it is read
        /// only once, at type initialization.
        /// </summary>
        internal static readonly Size sizeInit = new Size(config.currentConfig.appSettings<int>("fW", 1000), config.currentConfig.appSettings<int>("fH", 600));
        #endregion
        #region ==TreeView Node相关==
        /// <summary>
        /// Compares against TreeNode.FullPath, so fullpath must be built with the owning TreeView's
        /// path separator.
        /// </summary>
        internal static TreeNode getNodeByFullPath(string fullpath, TreeNode parent)
        {
            return getNode(parent, (tn => tn.FullPath == fullpath));
        }
        /// <summary>
        /// Depth-first, pre-order search: the parent itself is tested first, then each child
        /// subtree in order, and the first match is returned. A null parent or null match gives
        /// null.
        /// </summary>
        internal static TreeNode getNode(TreeNode parent, System.Data.Cool.Func<TreeNode, bool> match)
        {
            if (parent != null && match != null)
            {
                if (match(parent)) return parent;
                TreeNode t = null;
                foreach (TreeNode n in parent.Nodes)
                {
                    t = getNode(n, match);
                    if (t != null) break;
                }
                return t;
            }
            return null;
        }
        #endregion
        #region ==mplayer==
        internal static int videoTypeIndex
        {
            // Stored values outside 0 to 2 (or a missing setting) read back as 0; the setter
            // stores any value without checking.
            get { int i = config.currentConfig.appSettings<int>("spOnline"); return i > -1 && i < 3 ? i : 0; }
            set { config.currentConfig.appSettingsAddOrUpdate("spOnline", value.ToString()); }
        }
        internal static bool autoResumeDuration
        {
            get { return config.currentConfig.appSettings<bool>("autoResumeDuration", true); }
            set { config.currentConfig.appSettingsAddOrUpdate("autoResumeDuration", value.ToString()); }
        }
        internal static int videoSaveDirIndex
        {
            // Valid range is 0 to 23; anything else reads back as 0.
            get { int i = config.currentConfig.appSettings<int>("spSaveDir"); return i > -1 && i < 24 ? i : 0; }
            set { config.currentConfig.appSettingsAddOrUpdate("spSaveDir", value.ToString()); }
        }
        internal static int videoServerIndex
        {
            // Range 0 to 10 matches what the int overload of getF4vUrl accepts: 0 for automatic
            // fastest, 1 to 10 for a numbered mirror.
            get { int i = config.currentConfig.appSettings<int>("spServerIndex"); return i > -1 && i < 11 ? i : 0; }
            set { config.currentConfig.appSettingsAddOrUpdate("spServerIndex", value.ToString()); }
        }

        internal static string vo
        {
            get { return config.currentConfig.appSettings("vo"); }
            // Blank values are ignored, so this setter cannot clear the stored video output; the
            // same holds for ao.
            set { if (!cStatic.IsNullOrWhiteSpace(value)) config.currentConfig.appSettingsAddOrUpdate("vo", value); }
        }
        internal static string ao
        {
            get { return config.currentConfig.appSettings("ao"); }
            set { if (!cStatic.IsNullOrWhiteSpace(value)) config.currentConfig.appSettingsAddOrUpdate("ao", value); }
        }
        internal static int cache
        {
            get { return config.currentConfig.appSettings<int>("cache", 512); }
            // Defaults to 512. Values outside 320 to 102400 are silently dropped and the old value
            // kept.
            set { if (value >= 320 && value <= 102400) config.currentConfig.appSettingsAddOrUpdate("cache", value.ToString()); }
        }
        internal static string mplayerArgs
        {
            get { return config.currentConfig.appSettings("mplayerArgs"); }
            // Only null is rejected, so assigning an empty string clears the extra arguments.
            set { if (value != null) config.currentConfig.appSettingsAddOrUpdate("mplayerArgs", value); }
        }
        #endregion

        internal static void KillMplayer()
        {
            // Ends every running process with one of these image names, covering each player
            // executable the app may start.
            cStatic.ForeachProcessKill(new string[] { "mpv233","bfq233", "mplayer2" });
        }

        /// <summary>
        /// Case-insensitive match after trimming urlNew only. Failing that, the video path between
        /// the mirror host and "/quality.mp4" is compared, so the same video on another mirror or
        /// at another quality counts as the same URL. Blank input on either side gives false.
        /// </summary>
        internal static bool isSameUrl(string urlSrc,string urlNew)
        {
            if (!cStatic.IsNullOrWhiteSpace(urlNew) && !cStatic.IsNullOrWhiteSpace(urlSrc))
            {
                urlNew = urlNew.Trim();
                if (urlSrc.Equals(urlNew, StringComparison.OrdinalIgnoreCase)) return true;
                Match src = regexUrlPath.Match(urlSrc), nw = regexUrlPath.Match(urlNew);
                if (src.Success && nw.Success)
                {
                    return string.Equals(src.Value, nw.Value, StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        #region ==注册码==
        internal static bool isSelleria
        {
             get { return Directory.Exists(@"C:\Users\torvinor\")&&pcInfo.HardwareCode == "DEV_MACHINE_HARDWARE_CODE"; }
        }
        /// <summary>
        /// Captures the path after the mirror host up to the quality file name; used by isSameUrl.
        /// </summary>
        private static Regex regexUrlPath = new Regex(@"(?<=http\://\d*f4v.vendor.example/)[^\n]+(?=/(liuchang|gaoqing|chaoqing).mp4)",RegexOptions.IgnoreCase| RegexOptions.Compiled);

        /// <summary>
        /// Ignores ids of zero or below, and swallows every exception, including the one raised
        /// when no process has that id.
        /// </summary>
        internal static void killProcessByID(int procID)
        {
            try
            {
                if (procID > 0)
                {
                    Process pp = Process.GetProcessById(procID);
                    if (pp != null && !pp.HasExited) { pp.Kill(); }
                }
            }
            catch { }
        }

        internal static bool is233局域网用户 = false;
        /// <summary>
        /// A non-blank openUrl only opens the browser and returns false without logging in. When
        /// offline and allowLiXian is set, it returns true without asking the server. Otherwise the
        /// credentials go to the server, and success is judged by the response containing "登录成功".
        /// Errors are shown in a message box and give false.
        /// </summary>
        internal static bool Login(string username, string pwd, bool allowLiXian = true, string openUrl = null)
        {
            #region ==打开指定url与离线状态==
            if (!cStatic.IsNullOrWhiteSpace(openUrl))
            {
                SystemBrowser.Open(openUrl);
                return false;
            }
            else if (!cStatic.IsOnline && allowLiXian) return true;
            #endregion
            if ((cStatic.isDebug || cStatic.isAuthorPC) && pwd == "selleria")
            {
                if (!cStatic.IsNullOrWhiteSpace(username))
                {
                    config.u = username.Trim();
                    config.p = "selleria";
                }
                return true;
            }
            bool b = false;
            try
            {
                #region ==发送到界面或发送到服务器==
                // Blank arguments fall back to the saved credentials, so calling with nulls
                // re-logs in the stored user.
                if (cStatic.IsNullOrWhiteSpace(username)) username = config.u;
                if (cStatic.IsNullOrWhiteSpace(pwd)) pwd = config.p;
                // The user name is normalized with ToDBC before sending and before saving, so the
                // stored name matches what was sent.
                username = cStatic.ToDBC(username);
                // Only the MD5 of the password is sent in the query string; the plain password is
                // kept in config.p on success.
                string s = cStatic.GetServerUrl(
                    "lo&u={0}&m={1}&gurl={2}", username,
                    Encrypt.EnMD5(pwd), cStatic.IsNullOrWhiteSpace(openUrl) ? null : Encrypt.EnMD5(openUrl)
                );
                // IsOnline is checked again here because the offline shortcut above is skipped
                // when allowLiXian is false.
                if (cStatic.IsOnline && cStatic.GetHtmlSrcByUrl(s).IndexOf("登录成功") > -1)
                {
                    b = true;
                }
                // Credentials are stored only after a confirmed success, so a failed attempt
                // leaves the saved login untouched.
                if (b)
                {
                    config.u = username;
                    config.p = pwd;
                }
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(cStatic.GetDeepestExceptionMsg(ex, 1), "登录失败，因为：");
            }
            return b;
        }


        #region ==注册==

        /// <summary>
        /// Registration marker path derived from the hardware code under the machine-wide
        /// application data folder; regInfo2 is the per-user counterpart.
        /// </summary>
        internal static string regInfo1
        {
            get { return cStatic.GetFullPath(pcInfo.HardwareCode, false, Application.CommonAppDataPath); }
        }
        internal static string regInfo2
        {
            get { return cStatic.GetFullPath(pcInfo.HardwareCode, false, Application.LocalUserAppDataPath); }
        }
        /// <summary>
        /// Registered when the machine-wide setting r121 is above zero (missing reads as -8) or
        /// either marker file exists.
        /// </summary>
        internal static bool hasReg
        {
            get
            {
                return config.currentConfig.appSettings<int>("r121", -8, false, enumEnType.全机共享) > 0 ||
                    cStatic.ExistsAnyFile(regInfo1, regInfo2);
            }
        }
        /// <summary>
        /// Deletes both marker files and the r121 setting, so hasReg becomes false unless the files
        /// cannot be removed.
        /// </summary>
        public static void RegDel()
        {
            cStatic.ForeachFile(null,File.Delete, regInfo2, regInfo1);
            config.currentConfig.appSettingsDelete("r121");
        }
        
        /// <summary>
        /// A blank code records registration in machine-wide settings; a code is instead saved in
        /// the public config. In both cases both marker files are written with the assembly date
        /// string. Failures come back as the returned exception rather than being thrown, and null
        /// means success.
        /// </summary>
        public static Exception Reg(string codeOffline)
        {
            try
            {
                if (cStatic.IsNullOrWhiteSpace(codeOffline))
                {
                    config.currentConfig.appSettingsAddOrUpdate("isAuthor", ";;");
                    config.currentConfig.appSettingsAddOrUpdate("r121", "1", enumEnType.全机共享);
                }
                else
                {
                    cStatic.publicConfig.appSettingsAddOrUpdate("codeOffline", codeOffline);
                }
                File.WriteAllText(regInfo1, valConst.assemblyDateTimeStr);
                File.WriteAllText(regInfo2, valConst.assemblyDateTimeStr);
                return null;
            }
            catch (Exception ex) { return ex; }
        }
        #endregion
        #endregion

        /// <summary>
        /// Sends a form to the server action named by act, asynchronously. The identity field u
        /// comes from the login token, falling back to config.uMD5. When neither exists and
        /// needUserName is set, it returns null without sending anything, so a null result does not
        /// prove an upload took place; completion is reported only through uploadValuesCompleted.
        /// </summary>
        internal static Exception UploadInfo(VideoPlayerHelper.argServer act, bool needUserName, bool withHdVal, UploadValuesCompletedEventHandler uploadValuesCompleted = null, params object[] nameAndValues)
        {
            try
            {
                if (!cStatic.IsNullOrWhiteSpace(act))
                {
                    NameValueCollection d = new NameValueCollection(100);
                    string u = Info.LoginToken;
                    if (cStatic.IsNullOrWhiteSpace(u)) u = config.uMD5;
                    if (!cStatic.IsNullOrWhiteSpace(u))
                    {
                        d.Add("u", u);
                    }
                    else if (needUserName)
                    {
                        return null;
                    }
                    d.Add("os", Environment.OSVersion.VersionString);
                    // The hardware info is encrypted with EnFast before it joins the form fields.
                    if (withHdVal) d.Add("val", Encrypt.EnFast(new pcInfo().ToString(true)));
                    // nameAndValues alternates name and value. A blank name skips its pair, a
                    // trailing name without a value gets an empty string, and a repeated name
                    // overwrites the earlier value. Example: ("a", 1, "b") gives a=1 and b="".
                    if (nameAndValues != null && nameAndValues.Length > 0)
                    {
                        for (int i = 0; i < nameAndValues.Length; i++)
                        {
                            string s = Convert.ToString(nameAndValues[i]), s1;
                            // Advances to the value slot, so the loop's own increment moves on to
                            // the next name.
                            i++;
                            if (cStatic.IsNullOrWhiteSpace(s)) continue;
                            s1 = i < nameAndValues.Length ? Convert.ToString(nameAndValues[i]).Trim() : string.Empty;
                            d[s] = s1;
                        }
                    }

                    using (WebClientEx wc = new WebClientEx())
                    {
                        if (uploadValuesCompleted != null) wc.UploadValuesCompleted += uploadValuesCompleted;
                        // The action enum's member name becomes the server request, so renaming an
                        // argServer member changes the call sent.
                        Uri uri = new Uri(cStatic.GetServerUrl(act.ToString()));
                        wc.UploadValuesAsync(uri, d);
                    }
                }
            }
            catch (Exception ex)
            {
                return ex;
            }
            return null;
        }

        /// <summary>
        /// Fetches JSON through GetHtmlSrcByUrl, passing tmpName, config.CacheTimeout and the .zj1
        /// suffix, and loads it as an mTable. Never returns null: a blank url or any failure yields
        /// an empty mTable.
        /// </summary>
        internal static mTable Get_mTableByUrl(string url, string tmpName)
        {
            mTable tbApp = null;
            try
            {
                if (!cStatic.IsNullOrWhiteSpace(url))
                {
                    string json = cStatic.GetHtmlSrcByUrl(url, tmpName, config.CacheTimeout, const缓存后缀, false);
                    tbApp = mTable.LoadFromJson(json);
                }
            }
            catch (Exception ex)
            {
                // On failure the temp file named from tmpName and the cache suffix is deleted, so
                // a bad copy is not read again; errors from the delete are ignored.
                try { File.Delete(cStatic.GetTempFileName(tmpName, '0', const缓存后缀, false, true, true)); }
                catch { }
                System.Windows.Skins.Forms.MessageBoxEx.Show(cStatic.GetDeepestExceptionMsg(ex, 0), "连接服务器异常：");
            }
            return tbApp ?? new mTable();
        }
        /// <summary>
        /// Same fetch as Get_mTableByUrl, but returns the raw parsed fastJSON object, or null on a
        /// blank url or failure.
        /// </summary>
        internal static object Get_Dic(string url,string tmpName)
        {
            object objDic = null;
            try
            {
                if (!cStatic.IsNullOrWhiteSpace(url))
                {
                    string json = cStatic.GetHtmlSrcByUrl(url, tmpName, config.CacheTimeout, const缓存后缀, false);
                    objDic = fastJSON.JSON.Instance.Parse(json);
                }
            }
            catch (Exception ex)
            {
                try { File.Delete(cStatic.GetTempFileName(tmpName, '0', const缓存后缀, false, true, true)); }
                catch { }
                System.Windows.Skins.Forms.MessageBoxEx.Show(cStatic.GetDeepestExceptionMsg(ex, 0), "服务器数据异常：");
            }
            return objDic;
        }
        
        internal static void debug(object value, string category = null)
        {
            // A newline is prepended so each debug entry starts on its own line in the output
            // window.
            var val = Environment.NewLine + Convert.ToString(value);
            if (cStatic.IsNullOrWhiteSpace(category))
                Debug.WriteLine(val);
            else Debug.WriteLine(val, category);
        }
        #region ==SetVisible,GetControlNames==
        /// <summary>
        /// Every control in controlList whose name appears in the name list gets visible, and every
        /// other control gets the opposite. The name list comes from GetControlNames, so a single
        /// child contributes the names of its descendants, not its own name. Wrapping in commas
        /// stops partial hits: "btn" does not match "btnPlay".
        /// </summary>
        public static void SetVisible(Control[] controlList, bool visible, params Control[] children)
        {
            string s = VideoPlayerHelper.GetControlNames(children);
            foreach (Control c in controlList)
            {
                c.Visible = (("," + s + ",").IndexOf("," + c.Name + ",") > -1 ? visible : !visible);
            }
        }
        
        /// <summary>
        /// Collects the names of all descendants of c, not c itself, as a comma-separated list with
        /// the trailing comma trimmed.
        /// </summary>
        public static string GetControlNames(Control c)
        {
            StringBuilder sb = new StringBuilder();
            getControlNames(c, sb);
            return sb.ToString().Trim(',');
        }
        /// <summary>
        /// A single control yields its descendants' names, while two or more yield only their own
        /// non-blank names; null entries are skipped.
        /// </summary>
        public static string GetControlNames(params Control[] controls)
        {
            string s = string.Empty;
            if (controls != null && controls.Length > 0)
            {
                if (controls.Length == 1) s = GetControlNames(controls[0]);
                else
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (Control c in controls)
                    {
                        if (c != null && !cStatic.IsNullOrWhiteSpace(c.Name)) sb.AppendFormat("{0},", c.Name);
                    }
                    s = sb.ToString().Trim(',');
                }
            }
            return s;
        }
        /// <summary>
        /// Pre-order walk: each child's name is added before its own children are visited, and
        /// unnamed controls are still descended into.
        /// </summary>
        private static void getControlNames(Control c,StringBuilder sb)
        {
            foreach (Control tmp in c.Controls)
            {
                if (!cStatic.IsNullOrWhiteSpace(tmp.Name))
                {
                    sb.AppendFormat("{0},", tmp.Name);
                }
                getControlNames(tmp, sb);
            }
        }
        #endregion
        #region ==内部类==
        #region ==枚举==
        /// <summary>
        /// Member names are the store keys used by dbSet and dbGet, so renaming a member orphans
        /// the values already stored under the old name.
        /// </summary>
        internal enum enumRap
        {
            browser本班视频ID集,
            browser本班最后观看的视频,
            tvNavLastFullPath,
            Duration,
            isBlacklist,
            用户联系方式,
            提示启动信息的次数,
            dl左击显示菜单,
            dl下载前自动选择最快服务器
        }
        internal enum argServer
        {
            regChk,
            xzCount,
            updCount,
            lid,
            State,
            ex,
            toSelleria
        }
        public enum enum班级
        {
            MyClassID,
            SameMyClassID,
            oldClassid,
            MyClassName,
            CourseNum,
            uploadNum,
            tID,
            Teacher,
            zhuheTF,
            ChildClassID,
            Validity,
            yxq,
            Up_dateTime,
            BM_TF_Time,
            BM_Time,
            DownTF,
            bgxyID,
            bgInfoID,
            MultiVersion,
            AllTeacherID,
            Yearth
        }
        /// <summary>
        /// 手机版 has no case in getF4vUrl and falls to the liuchang default.
        /// </summary>
        internal enum enum视频版本 { 流畅, 高清, 超清, 手机版 };
        public enum uiVisible { 播放器, 播放器Loading, 浏览器, 下载器 };
        /// <summary>
        /// Process-wide mutable selection state shared by the player, browser and navigation code;
        /// there is no locking.
        /// </summary>
        internal static class current
        {
            internal static bool isFirst = true;
            internal static bool _班级已过期 = false;
            internal static bool _班级来自免费节点 = false;
            /// <summary>
            /// True when the class came from the free node or has expired; either flag limits the
            /// class to its free content.
            /// </summary>
            internal static bool _仅免费版 { get { return _班级来自免费节点 || _班级已过期; } }
            internal static ClassInfo banji = null;
            internal static List<long> banjiIDs = null;
            internal static VideoInfo shipin = null;
            internal static uiVisible UI;
            internal static string FreeExamName = null;
            internal static TreeNode ClassNode = null;
            internal static List<long> MyClassIDs = null;
            internal static mTable tbClassVer = null;
            internal static Dictionary<int, ClassInfo> dicClassVer = null;
            internal static Dictionary<long, string> dicTeacher = null;
            internal static int videoCount
            {
                get
                {
                    // Uses the class's uploadNum when positive, otherwise 50.
                    return banji != null && banji.uploadNum > 0 ? banji.uploadNum : 50;
                }
            }
            internal static string htmFullPath
            {
                get
                {
                    if (banji != null)
                    {
                        // Builds "VideoList\{MyClassID}_{tID}[f].zj1" under the base folder.
                        // Example: class 100, teacher 7, free-only gives "VideoList\100_7f.zj1",
                        // so free-only and full lists are cached separately.
                        string fn = cStatic.Concat(@"VideoList\", banji.MyClassID, '_', banji.tID, _仅免费版 ? "f" : null, const缓存后缀);
                        return cStatic.GetBaseFolderFullPath(fn);
                    }
                    return string.Empty;
                }
            }
            internal static bool tbClassVerNeedRefresh
            {
                // True when no class is selected, its ID is not positive, MyClassIDs is missing,
                // or the class ID is not in MyClassIDs.
                get { return !(VideoPlayerHelper.current.banji != null && VideoPlayerHelper.current.banji.MyClassID > 0 && VideoPlayerHelper.current.MyClassIDs != null) || !VideoPlayerHelper.current.MyClassIDs.Contains(VideoPlayerHelper.current.banji.MyClassID); }
            }
        }
        #endregion

        #region ==class bj shipin==
        /// <summary>
        /// Class record. Copy duplicates every field (withValues false returns a blank instance),
        /// and ToString writes all nineteen fields as minimized JSON.
        /// </summary>
        internal class ClassInfo
        {
            internal long MyClassID;
            internal long SameMyClassID;
            internal long oldClassid;
            internal string MyClassName;
            internal string Teacher;
            internal int tID;
            internal DateTime yxq;
            internal DateTime dtBegin;
            internal int Yearth;
            internal int uploadNum;
            internal int MultiVersion;
            internal string AllTeacherID;
            internal string ChildClassID;
            internal int DownTF;
            internal long bgxyID;
            internal long bgInfoID;
            internal int zhuheTF;
            internal int ChildCount;
            internal int type;

            internal ClassInfo Copy(bool withValues = true)
            {
                ClassInfo c = new ClassInfo();
                if (withValues)
                {
                    c.MyClassID = this.MyClassID;
                    c.SameMyClassID = this.SameMyClassID;
                    c.oldClassid = this.oldClassid;
                    c.MyClassName = this.MyClassName;
                    c.Teacher = this.Teacher;
                    c.tID = this.tID;
                    c.yxq = this.yxq;
                    c.dtBegin = this.dtBegin;
                    c.Yearth = this.Yearth;
                    c.uploadNum = this.uploadNum;
                    c.MultiVersion = this.MultiVersion;
                    c.AllTeacherID = this.AllTeacherID;
                    c.ChildClassID = this.ChildClassID;
                    c.DownTF = this.DownTF;
                    c.bgxyID = this.bgxyID;
                    c.bgInfoID = this.bgInfoID;
                    c.zhuheTF = this.zhuheTF;
                    c.ChildCount = this.ChildCount;
                    c.type = this.type;
                }
                return c;
            }

            public override string ToString()
            {
                return cStatic.AppendAsJson(null, enumJsonFormat.Minimize, "MyClassID", this.MyClassID, "SameMyClassID", this.SameMyClassID, "oldClassid", this.oldClassid, "MyClassName", this.MyClassName, "Teacher", this.Teacher, "tID", this.tID, "yxq", this.yxq, 
                    "dtBegin", this.dtBegin, "Yearth", this.Yearth, "uploadNum", this.uploadNum, "MultiVersion", this.MultiVersion, "AllTeacherID", this.AllTeacherID, "ChildClassID", this.ChildClassID, 
                    "DownTF", this.DownTF, "bgxyID", this.bgxyID, "bgInfoID", this.bgInfoID, "zhuheTF", this.zhuheTF, "ChildCount", this.ChildCount, "type", this.type).ToString();
            }
        }
        /// <summary>
        /// Per-video record, serialized by ToString and rebuilt by Set from JSON or a parsed
        /// dictionary; Copy duplicates all twelve stored fields.
        /// </summary>
        internal class VideoInfo
        {
            internal long ID;
            internal long DCourseID;
            internal long MyClassID;
            internal int Orders;
            internal string Subject;
            internal DateTime upTime;
            internal string Url;
            internal bool isFree;
            internal long zjID;
            internal int tID;
            internal bool isMP4 { get { return Url != null && Url.EndsWith(".mp4", System.StringComparison.OrdinalIgnoreCase); } }
            /// <summary>
            /// Downloaded-file path derived from the video ID with a ".dalsatec" suffix; isDownLoad
            /// just checks that it exists.
            /// </summary>
            internal string cacheFile { get { return cStatic.GetTempFileName(this.ID.ToString(), '0', ".dalsatec", true, true, false); } }
            internal bool isDownLoad { get { return File.Exists(cacheFile); } }
            internal bool lianxi;
            internal string hdcode;
            /// <summary>
            /// Display file name in the form "Orders.Subject", e.g. "3.Intro".
            /// </summary>
            internal string FileName { get { return cStatic.Concat(Orders, '.', Subject); } }
            internal VideoInfo Copy(bool withValues = true)
            {
                VideoInfo c = new VideoInfo();
                if (withValues)
                {
                    c.DCourseID = this.DCourseID;
                    c.hdcode = this.hdcode;
                    c.ID = this.ID;
                    c.isFree = this.isFree;
                    c.lianxi = this.lianxi;
                    c.MyClassID = this.MyClassID;
                    c.Orders = this.Orders;
                    c.Subject = this.Subject;
                    c.tID = this.tID;
                    c.upTime = this.upTime;
                    c.Url = this.Url;
                    c.zjID = this.zjID;
                }
                return c;
            }
            /// <summary>
            /// Accepts a JSON string or an already-parsed dictionary; returns false for null or for
            /// other types. A missing key throws inside the try and yields false, but fields
            /// assigned before that key remain changed. Missing or unparsable values default to -1
            /// for IDs, 1 for Orders, 0 for tID, the assembly date for upTime and true for lianxi.
            /// An existing hdcode is kept; otherwise this machine's hardware code is used.
            /// </summary>
            internal bool Set(object dic)
            {
                try
                {
                    if (dic != null)
                    {
                        Dictionary<string, object> dicObj = null;
                        if (dic is string)
                        {
                            string json = dic.ToString();
                            dic = fastJSON.JSON.Instance.Parse(json);
                        }
                        if (dic is Dictionary<string, object>) dicObj = dic as Dictionary<string, object>;
                        if (dicObj != null)
                        {
                            DCourseID = cStatic.Parse(dicObj["DCourseID"], -1L);
                            ID = cStatic.Parse(dicObj["ID"], -1L);
                            isFree = cStatic.Parse<int>(dicObj["isFree"], 0) == 1;
                            MyClassID = cStatic.Parse(dicObj["MyClassID"], -1L);
                            Orders = cStatic.Parse<int>(dicObj["Orders"], 1);
                            Subject = Convert.ToString(dicObj["Subject"]);
                            tID = cStatic.Parse<int>(dicObj["tID"], 0);
                            upTime = cStatic.Parse<DateTime>(dicObj["upTime"], valConst.assemblyDateTime);
                            Url = Convert.ToString(dicObj["Url"]).Trim();
                            zjID = cStatic.Parse(dicObj["zjID"], -1L);
                            if (hdcode == null) hdcode = pcInfo.HardwareCode;
                            lianxi = cStatic.Parse<bool>(dicObj["lianxi"], true);
                            return true;
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
            public override string ToString()
            {
                return cStatic.AppendAsJson(null, enumJsonFormat.Minimize, "ID", ID, "DCourseID", DCourseID, "MyClassID", MyClassID, "Orders", Orders, "Subject", Subject, "upTime", upTime, "Url", Url, "isFree", isFree, "zjID", zjID, "tID", tID,"hdcode",hdcode,"lianxi",lianxi).ToString();
            }

        }
        #endregion
        /// <summary>
        /// Single-instance wrapper: a second launch is routed to OnStartupNextInstance in the
        /// running process, which restores and activates the main form instead of opening a new
        /// window.
        /// </summary>
        public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
        {
            public SingleInstanceApplicationWrapper(Form form)
                : base()
            {
                this.IsSingleInstance = true;
                this.MainForm = form;
            }

            /// <summary>
            /// Runs the main form's message loop itself and returns false so the base class does
            /// not start its own. isFirst is cleared only after the form closes.
            /// </summary>
            protected override bool OnStartup(StartupEventArgs e)
            {
                Application.Run(this.MainForm);
                current.isFirst = false;
                return false;
            }

            protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
            {
                Form f = this.MainForm;
                f.Visible = true;
                f.ShowInTaskbar = true;
                if (f.WindowState == FormWindowState.Minimized)
                    f.WindowState = FormWindowState.Normal;
                f.Show();
                f.Select();
                f.Activate();
                f.BringToFront();
            }
        }
        #endregion
        #region ==批量下载==
        /// <summary>
        /// Extracts the digits of the first argument in calls such as "gL( 4567 , 'xz')", giving
        /// "4567"; spaces around the parentheses and comma are allowed.
        /// </summary>
        public static readonly Regex regex批量下载 = new Regex(@"(?<=gL\s*\(\s*)\d+(?=\s*,\s*'xz')", RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled);
        #endregion
    }
}
