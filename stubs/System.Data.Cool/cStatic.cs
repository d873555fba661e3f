// Stand-in for the maker's library System.Data.Cool.Coding.cStatic (helpers: parsing, JSON, server access and cache, files, forms), written from the program's callers.
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Data.Cool.Coding
{
    public static class cStatic
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly object onlineLock = new object(), timerLock = new object(), logLock = new object();
        static bool IsUnix { get { return Path.DirectorySeparatorChar == '/'; } }

        #region values
        public static bool IsNullOrWhiteSpace(object o)
        {
            return o == null || o is DBNull || string.IsNullOrWhiteSpace(Convert.ToString(o, Inv));
        }

        /// <summary> o converted to T (numbers, bool, text, dates, enums mixed as JSON gives them), or defaultValue. </summary>
        public static T Parse<T>(object o, T defaultValue = default(T))
        {
            object r;
            return TryConvert(o, typeof(T), out r) ? (T)r : defaultValue;
        }

        static bool TryConvert(object o, Type t, out object r)
        {
            r = null;
            if (o is JValue) o = ((JValue)o).Value;
            if (o == null || o is DBNull) return false;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsInstanceOfType(o)) { r = o; return true; }
            string s = o as string;
            if (s != null) s = s.Trim();
            try
            {
                if (t == typeof(string)) r = Convert.ToString(o, Inv);
                else if (t == typeof(bool))
                {
                    bool b; double d;
                    if (s == null) r = Convert.ToDouble(o, Inv) != 0;
                    else if (bool.TryParse(s, out b)) r = b;
                    else if (double.TryParse(s, NumberStyles.Float, Inv, out d)) r = d != 0;
                }
                else if (t == typeof(DateTime))
                {
                    DateTime dt;
                    if (s != null && DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out dt)) r = dt;
                }
                else if (t.IsEnum) r = s != null ? Enum.Parse(t, s, true) : Enum.ToObject(t, Convert.ToInt64(o, Inv));
                else if (o is IConvertible)
                {
                    if (o is bool) o = (bool)o ? 1 : 0;
                    decimal m;
                    if (s != null) o = decimal.TryParse(s, NumberStyles.Float, Inv, out m) ? (object)m : double.Parse(s, NumberStyles.Float, Inv);
                    r = Convert.ChangeType(o, t, Inv);
                }
            }
            catch { r = null; }
            return r != null;
        }

        public static string Concat(params object[] values)
        {
            return Append(null, values).ToString();
        }

        public static StringBuilder Append(StringBuilder sb, params object[] values)
        {
            sb = sb ?? new StringBuilder();
            if (values != null) foreach (object v in values) sb.Append(Convert.ToString(v, Inv));
            return sb;
        }

        /// <summary> left + s + right </summary>
        public static string WarpToFormat(string s, string left, string right) { return string.Concat(left, s, right); }

        /// <summary> s cut to length characters, suffix included, when longer. </summary>
        public static string SubStringToLength(string s, int length, string suffix)
        {
            if (s == null) return string.Empty;
            suffix = suffix ?? string.Empty;
            return s.Length <= length ? s : s.Substring(0, Math.Max(0, length - suffix.Length)) + suffix;
        }

        /// <summary> Full-width characters to half-width. </summary>
        public static string ToDBC(string s)
        {
            if (s == null) return null;
            char[] c = s.ToCharArray();
            for (int i = 0; i < c.Length; i++)
                if (c[i] == '\u3000') c[i] = ' ';
                else if (c[i] > '\uFF00' && c[i] < '\uFF5F') c[i] = (char)(c[i] - 0xFEE0);
            return new string(c);
        }

        /// <summary> The innermost exception's message, preceded by the messages of up to outerLevels exceptions around it. </summary>
        public static string GetDeepestExceptionMsg(Exception ex, int outerLevels)
        {
            List<string> msgs = new List<string>();
            for (; ex != null; ex = ex.InnerException) msgs.Add(ex.Message);
            return string.Join(Environment.NewLine, msgs.Skip(Math.Max(0, msgs.Count - 1 - Math.Max(0, outerLevels))).Distinct());
        }

        public static DateTime Now { get { return DateTime.Now; } }
        public static long TickCount { get { return Environment.TickCount & int.MaxValue; } }
        /// <summary> A debug build of the library; the one that users run is not. </summary>
        public static bool isDebug { get { return false; } }
        /// <summary> Only the author's machine. </summary>
        public static bool isAuthorPC { get { return pcInfo.HardwareCode == "DEV_MACHINE_HARDWARE_CODE"; } }
        public static config publicConfig { get { return config.publicConfig; } }
        #endregion

        #region JSON
        internal static JToken ParseJson(string json)
        {
            using (JsonTextReader r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(r);
        }

        static object JsonValue(string json, string key)
        {
            if (string.IsNullOrWhiteSpace(json) || key == null) return null;
            try
            {
                JObject o = ParseJson(json) as JObject;
                JToken v = o == null ? null : o.GetValue(key, StringComparison.OrdinalIgnoreCase);
                return v is JValue ? ((JValue)v).Value : v == null ? null : v.ToString(Formatting.None);
            }
            catch (JsonException) { return null; }
        }

        /// <summary> The top-level property key of a JSON object as text; Escape/Unescape: the stored value is escaped, return it unescaped. </summary>
        public static string GetValueFromJson(this string json, string key, string defaultValue = "", enumEnType type = enumEnType.None)
        {
            object v = JsonValue(json, key);
            if (v == null) return defaultValue;
            string s = v is bool ? ((bool)v ? "true" : "false") : Convert.ToString(v, Inv);
            return type == enumEnType.Escape || type == enumEnType.Unescape ? Uri.UnescapeDataString(s) : s;
        }

        public static T GetValueFromJsonAs<T>(this string json, string key, T defaultValue = default(T), enumEnType type = enumEnType.None)
        {
            object v = JsonValue(json, key);
            if (v is string && (type == enumEnType.Escape || type == enumEnType.Unescape)) v = Uri.UnescapeDataString((string)v);
            return Parse(v, defaultValue);
        }

        /// <summary> Appends a JSON object of the key/value pairs (dates as "yyyy-MM-dd HH:mm:ss"). </summary>
        public static StringBuilder AppendAsJson(StringBuilder sb, enumJsonFormat format, params object[] keyValues)
        {
            JObject o = new JObject();
            for (int i = 0; keyValues != null && i + 1 < keyValues.Length; i += 2)
            {
                object v = keyValues[i + 1];
                o[Convert.ToString(keyValues[i], Inv)] = v == null ? JValue.CreateNull()
                    : v is DateTime ? new JValue(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", Inv)) : JToken.FromObject(v);
            }
            return (sb ?? new StringBuilder()).Append(o.ToString(format == enumJsonFormat.Minimize ? Formatting.None : Formatting.Indented));
        }
        #endregion

        #region url and server
        public static string GetValueFromUrl(string url, string key) { return GetValueFromUrlAs(url, key, string.Empty, null, false, false); }

        /// <summary> A query-string value of url (or of a bare query), decoded with encoding (UTF-8 when null). </summary>
        public static T GetValueFromUrlAs<T>(string url, string key, T defaultValue, Encoding encoding = null, bool ignoreCase = false, bool allowEmpty = false)
        {
            if (string.IsNullOrWhiteSpace(url) || key == null) return defaultValue;
            int q = url.IndexOf('?');
            string query = q >= 0 ? url.Substring(q + 1) : url.Contains("=") ? url : string.Empty;
            int h = query.IndexOf('#');
            if (h >= 0) query = query.Substring(0, h);
            foreach (string pair in query.Split('&'))
            {
                int e = pair.IndexOf('=');
                string k = HttpUtility.UrlDecode(e < 0 ? pair : pair.Substring(0, e), encoding ?? Encoding.UTF8);
                if (!string.Equals(k, key, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) continue;
                string v = e < 0 ? string.Empty : HttpUtility.UrlDecode(pair.Substring(e + 1), encoding ?? Encoding.UTF8);
                if (v.Length > 0 || allowEmpty) return Parse(v, defaultValue);
            }
            return defaultValue;
        }

        /// <summary> Setting ServerUrl + "?act=" + format filled with the (escaped) args; format null: the ServerUrl itself. </summary>
        public static string GetServerUrl(string format, params object[] args)
        {
            string root = config.currentConfig.appSettings("ServerUrl", "http://www.vendor.example/bfq.ashx");
            if (format == null) return root;
            object[] a = (args ?? new object[0]).Select(x => x == null ? null : (object)Uri.EscapeDataString(Convert.ToString(x, Inv))).ToArray();
            return root + (root.Contains("?") ? "&" : "?") + "act=" + string.Format(format, a);
        }

        /// <summary> Offline mode, kept in the settings: no server access, cached answers only. </summary>
        public static bool IsNetworkOff
        {
            get { return config.currentConfig.appSettings("IsNetworkOff", false); }
            set { config.currentConfig.appSettingsAddOrUpdate("IsNetworkOff", value.ToString()); lock (onlineLock) onlineAt = DateTime.MinValue; }
        }

        static DateTime onlineAt = DateTime.MinValue;
        static bool online;
        static string onlineUrl;

        /// <summary> Whether the course server answers an HTTP request (within 3 s; remembered 5 s for the same ServerUrl). </summary>
        public static bool IsOnline
        {
            get
            {
                if (IsNetworkOff) return false;
                lock (onlineLock)
                {
                    string root = GetServerUrl(null);
                    if ((DateTime.UtcNow - onlineAt).TotalSeconds < 5 && root == onlineUrl) return online;
                    onlineUrl = root;
                    try
                    {
                        HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(root);
                        rq.Timeout = rq.ReadWriteTimeout = 3000;
                        using (rq.GetResponse()) online = true;
                    }
                    catch (WebException ex) { online = ex.Response != null; if (online) ex.Response.Close(); }
                    catch { online = false; }
                    onlineAt = DateTime.UtcNow;
                    return online;
                }
            }
        }

        /// <summary> Downloads url as UTF-8 text (not in offline mode). </summary>
        public static string GetHtmlSrcByUrl(string url)
        {
            if (IsNetworkOff) throw new WebException("离线模式：未连接网络");
            using (WebClientEx wc = new WebClientEx()) return wc.DownloadString(url);
        }

        /// <summary> url's text through the cache file tmpName+ext: the cache while younger than minutes, offline or unreachable; else downloaded and cached; the cache again when the download fails. </summary>
        public static string GetHtmlSrcByUrl(string url, string tmpName, double minutes, string ext = null, bool forceRefresh = false)
        {
            string file = GetTempFileName(tmpName, '0', ext, false, true, true);
            bool cached = File.Exists(file);
            if (cached && !forceRefresh && (IsFileWriteInMinutes(file, minutes, false) || !IsOnline)) return File.ReadAllText(file, Encoding.UTF8);
            try
            {
                string s = GetHtmlSrcByUrl(url);
                File.WriteAllText(file, s, Encoding.UTF8);
                return s;
            }
            catch
            {
                if (cached) return File.ReadAllText(file, Encoding.UTF8);
                throw;
            }
        }

        static string ServerCmd(string act)
        {
            try
            {
                return IsOnline ? GetHtmlSrcByUrl(GetServerUrl(act + "&u={0}&hd={1}", config.uMD5, pcInfo.HardwareCode), act, config.CacheTimeout, ".wa", false) : string.Empty;
            }
            catch { return string.Empty; }
        }
        /// <summary> The server's commands for this user and machine (empty when unreachable). </summary>
        public static string waOnline1 { get { return ServerCmd("wa1"); } }
        public static string waOnline2 { get { return ServerCmd("wa2"); } }

        /// <summary> Round trip in ms, int.MaxValue when unreachable (name lookup included in the timeout). </summary>
        public static long Ping(string host, int timeoutMs)
        {
            try
            {
                var addr = Dns.GetHostAddressesAsync(host);
                if (!addr.Wait(timeoutMs) || addr.Result.Length == 0) return int.MaxValue;
                using (Ping p = new Ping())
                {
                    PingReply r = p.Send(addr.Result[0], timeoutMs);
                    return r.Status == IPStatus.Success ? r.RoundtripTime : int.MaxValue;
                }
            }
            catch { return int.MaxValue; }
        }
        #endregion

        #region timer
        static Action<ulong, DateTime> onTimer;
        static System.Threading.Timer timer;
        static SynchronizationContext timerContext;
        static long ticks;
        static int busy;

        /// <summary> Raised every "TimerInterval" seconds (default 60) with the tick number from 1, on the thread of the first subscriber (a form's UI thread). </summary>
        public static event Action<ulong, DateTime> OnTimer
        {
            add
            {
                lock (timerLock)
                {
                    onTimer += value;
                    if (timer == null)
                    {
                        timerContext = SynchronizationContext.Current;
                        int ms = Math.Max(1, config.currentConfig.appSettings("TimerInterval", 60)) * 1000;
                        timer = new System.Threading.Timer(Tick, null, ms, ms);
                    }
                }
            }
            remove { lock (timerLock) onTimer -= value; }
        }

        static void Tick(object state)
        {
            ulong index = (ulong)Interlocked.Increment(ref ticks);
            if (Interlocked.Exchange(ref busy, 1) == 1) return;
            SynchronizationContext c = timerContext;
            try { if (c != null) c.Post(s => RaiseTimer(index), null); else RaiseTimer(index); }
            catch (Exception ex) { busy = 0; logEx(ex); }   // the subscriber's UI thread has ended
        }

        static void RaiseTimer(ulong index)
        {
            try { Action<ulong, DateTime> h = onTimer; if (h != null) h(index, DateTime.Now); }
            catch (Exception ex) { logEx(ex); }
            finally { busy = 0; }
        }
        #endregion

        #region folders and files
        public static string BaseFolder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary> Path.GetTempPath()/233wx/ (created). </summary>
        public static string TempFolder
        {
            get
            {
                string f = Path.Combine(Path.GetTempPath(), "233wx") + Path.DirectorySeparatorChar;
                try { Directory.CreateDirectory(f); } catch { }
                return f;
            }
        }

        public static string DesktopDirectory
        {
            get
            {
                string d = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                return string.IsNullOrEmpty(d) ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) : d;
            }
        }

        /// <summary> Folders for temp and downloaded files, each ending with the separator: TempFolder, ~/233wx, and on Windows X:\233wx of each fixed drive whose format is in fileSystems. </summary>
        public static List<string> GetTempFolderList(bool create, long minFreeBytes = 0, bool onlyWritable = true, string fileSystems = null)
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            List<string> all = new List<string> { TempFolder, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "233wx") + sep }, list = new List<string>();
            if (!IsUnix)
                foreach (DriveInfo d in DriveInfo.GetDrives())
                    try
                    {
                        if (d.IsReady && d.DriveType == DriveType.Fixed && (fileSystems == null || ("," + fileSystems + ",").IndexOf("," + d.DriveFormat + ",", StringComparison.OrdinalIgnoreCase) >= 0))
                            all.Add(Path.Combine(d.RootDirectory.FullName, "233wx") + sep);
                    }
                    catch { }
            foreach (string f in all)
            {
                if (list.Contains(f, StringComparer.OrdinalIgnoreCase)) continue;
                if (!Directory.Exists(f)) { if (!create) continue; try { Directory.CreateDirectory(f); } catch { continue; } }
                if (onlyWritable && !IsWriteableDirectory(f)) continue;
                try { if (minFreeBytes > 0 && new DriveInfo(Path.GetPathRoot(f)).AvailableFreeSpace < minFreeBytes) continue; } catch { }
                list.Add(f);
            }
            return list;
        }

        /// <summary> name+ext (characters not allowed in file names become fill) in TempFolder (BaseFolder when !inTempFolder);
        /// onlyExisting: the existing file in any folder of GetTempFolderList, else string.Empty. </summary>
        public static string GetTempFileName(string name, char fill, string ext, bool onlyExisting = false, bool create = true, bool inTempFolder = true)
        {
            char[] c = (name ?? string.Empty).ToCharArray();
            for (int i = 0; i < c.Length; i++) if (c[i] < ' ' || "\\/:*?\"<>|".IndexOf(c[i]) >= 0) c[i] = fill;
            string file = new string(c) + ext;
            if (onlyExisting)
            {
                foreach (string f in GetTempFolderList(false, 0, false)) if (File.Exists(f + file)) return f + file;
                return string.Empty;
            }
            string dir = inTempFolder ? TempFolder : BaseFolder;
            if (create) Directory.CreateDirectory(dir);
            return Path.Combine(dir, file);
        }

        /// <summary> Whether path lies in one of the temp folders. </summary>
        public static bool IsTempPath(string path)
        {
            try
            {
                string full = Path.GetFullPath(path);
                return GetTempFolderList(false, 0, false).Any(f => full.StartsWith(f, IsUnix ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
            }
            catch { return false; }
        }

        /// <summary> Full path of name ('\' as separator allowed) in folder (BaseFolder when empty); ext added when name has none, or always with forceExt. </summary>
        public static string GetFullPath(string name, bool createFolder = false, string folder = null, bool forceExt = false, string ext = null)
        {
            if (string.IsNullOrWhiteSpace(name)) return string.Empty;
            name = name.Trim().Replace('\\', Path.DirectorySeparatorChar);
            if (!string.IsNullOrEmpty(ext) && (forceExt || !Path.HasExtension(name))) name = Path.ChangeExtension(name, ext);
            string full = Path.GetFullPath(Path.Combine(string.IsNullOrWhiteSpace(folder) ? BaseFolder : folder, name));
            if (createFolder) Directory.CreateDirectory(Path.GetDirectoryName(full));
            return full;
        }

        /// <summary> Full path of a name relative to BaseFolder; its folder is created. </summary>
        public static string GetBaseFolderFullPath(string name) { return GetFullPath(name, true, BaseFolder); }

        /// <summary> A file:// address of a local path. </summary>
        public static string GetFormatUrl(string path) { return new Uri(Path.GetFullPath(path)).AbsoluteUri; }

        public static bool IsWriteableDirectory(string dir)
        {
            try
            {
                Directory.CreateDirectory(dir);
                string f = Path.Combine(dir, "~" + Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(f, string.Empty);
                File.Delete(f);
                return true;
            }
            catch { return false; }
        }

        /// <summary> Whether the file exists and was written less than minutes ago (trueWhenOffline: or exists while the server can't be reached). </summary>
        public static bool IsFileWriteInMinutes(string path, double minutes, bool trueWhenOffline)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return false;
            return (DateTime.Now - File.GetLastWriteTime(path)).TotalMinutes < minutes || (trueWhenOffline && !IsOnline);
        }

        public static bool ExistsAnyFile(params string[] files) { return files != null && files.Any(File.Exists); }

        /// <summary> action on each file of folder matching the patterns; a file that fails is skipped. </summary>
        public static int ForeachFile(string folder, Action<string> action, SearchOption option, params string[] patterns)
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return 0;
            int n = 0;
            foreach (string p in patterns ?? new[] { "*" })
                foreach (string f in Directory.GetFiles(folder, p, option))
                    try { action(f); n++; } catch { }
            return n;
        }

        /// <summary> action on each existing file of the list (relative to folder when given). </summary>
        public static int ForeachFile(string folder, Action<string> action, params string[] files)
        {
            int n = 0;
            foreach (string f in files ?? new string[0])
            {
                string path = string.IsNullOrEmpty(folder) ? f : Path.Combine(folder, f);
                if (File.Exists(path)) try { action(path); n++; } catch { }
            }
            return n;
        }

        /// <summary> action on each sub folder of folder matching the patterns (all when none). </summary>
        public static int ForeachFolder(string folder, Action<string> action, params string[] patterns)
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return 0;
            int n = 0;
            foreach (string p in patterns == null || patterns.Length == 0 ? new[] { "*" } : patterns)
                foreach (string d in Directory.GetDirectories(folder, p))
                    try { action(d); n++; } catch { }
            return n;
        }

        /// <summary> Deletes the sub folder (with its content) or file name of folder. </summary>
        public static bool Delete(string folder, string name)
        {
            try
            {
                string path = Path.Combine(folder, name);
                if (Directory.Exists(path)) Directory.Delete(path, true);
                else if (File.Exists(path)) File.Delete(path);
                else return false;
                return true;
            }
            catch { return false; }
        }

        public static void logToDesktop(object msg)
        {
            try
            {
                string dir = config.logDirFullPath;
                Directory.CreateDirectory(dir);
                lock (logLock)
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd", Inv) + ".log"), DateTime.Now.ToString("HH:mm:ss ", Inv) + msg + Environment.NewLine, Encoding.UTF8);
            }
            catch { }
        }

        public static void logEx(Exception ex) { logToDesktop(ex); }
        #endregion

        #region processes and forms
        [DllImport("libc")]
        static extern uint geteuid();

        /// <summary> root on Linux, the administrators' role on Windows. </summary>
        public static bool IsAdministrator
        {
            get
            {
                try { return IsUnix ? geteuid() == 0 : new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
                catch { return false; }
            }
        }

        /// <summary> Starts the program again with administrator rights (pkexec on Linux, runas on Windows). </summary>
        public static bool ReStartAsAdmin(bool withArgs)
        {
            try
            {
                string exe = Assembly.GetEntryAssembly().Location;
                string args = withArgs ? string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(a => "\"" + a + "\"")) : string.Empty;
                ProcessStartInfo psi = IsUnix
                    ? new ProcessStartInfo("pkexec", string.Format("env DISPLAY={0} mono \"{1}\" {2}", Environment.GetEnvironmentVariable("DISPLAY"), exe, args))
                    : new ProcessStartInfo(exe, args) { Verb = "runas" };
                psi.UseShellExecute = !IsUnix;
                Process.Start(psi);
                return true;
            }
            catch { return false; }
        }

        public static void Exit(int code) { Environment.Exit(code); }

        /// <summary> Kills the processes with these names; returns how many. </summary>
        public static int ForeachProcessKill(params string[] names)
        {
            int n = 0, self = Process.GetCurrentProcess().Id;
            foreach (string name in names ?? new string[0])
                foreach (Process p in Process.GetProcessesByName(name))
                    using (p) try { if (p.Id != self) { p.Kill(); n++; } } catch { }
            return n;
        }

        /// <summary> The open form of type T (shown and brought forward when activate); else a new one shown when createIfMissing; else null. </summary>
        public static T GetExistsForm<T>(bool activate, bool createIfMissing) where T : Form
        {
            T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => !x.IsDisposed);
            bool isNew = f == null && createIfMissing;
            if (isNew) f = (T)Activator.CreateInstance(typeof(T));
            if (f != null && (activate || isNew))
            {
                if (f.WindowState == FormWindowState.Minimized) f.WindowState = FormWindowState.Normal;
                f.Show();
                f.Activate();
            }
            return f;
        }
        #endregion
    }
}
