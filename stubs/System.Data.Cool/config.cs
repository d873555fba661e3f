// Stand-in for the maker's library System.Data.Cool (config, Func) and System.Data.Cool.Coding (Encrypt, pcInfo, valConst, enums), written from the program's callers.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Data.Cool.Coding;

namespace System.Data.Cool
{
    public delegate TResult Func<in T, out TResult>(T arg);

    /// <summary> The appSettings of one .config file, saved on each write. </summary>
    public class config
    {
        /// <summary> The exe's own config file. </summary>
        public static readonly config currentConfig = new config(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "coolMPlayer.exe.config"));
        /// <summary> The config shared by every user of the machine (enumEnType.全机共享). </summary>
        internal static readonly config publicConfig = new config(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "233wx", "public.config"));

        readonly string file;
        readonly object sync = new object();
        XDocument doc;
        DateTime stamp;

        public config(string file) { this.file = file; }

        // the <appSettings> of the file, edited as XML: Mono's Configuration.Save drops elements it doesn't know (the dllmap) and comments
        XElement Section(bool create)
        {
            DateTime t = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
            if (doc == null || t != stamp)
            {
                doc = t == DateTime.MinValue ? new XDocument(new XElement("configuration")) : XDocument.Load(file);
                stamp = t;
            }
            XElement s = doc.Root.Element("appSettings");
            if (s == null && create) doc.Root.Add(s = new XElement("appSettings"));
            return s;
        }

        config Store(enumEnType type) { return type == enumEnType.全机共享 ? publicConfig : this; }

        static bool Escaped(enumEnType type) { return type == enumEnType.Escape || type == enumEnType.Unescape; }

        string Read(string key, enumEnType type)
        {
            config c = Store(type);
            string s;
            lock (c.sync)
            {
                try
                {
                    XElement e = c.Section(false)?.Elements("add").LastOrDefault(x => (string)x.Attribute("key") == key);
                    s = e == null ? null : (string)e.Attribute("value");
                }
                catch { s = null; }
            }
            return s != null && Escaped(type) ? Uri.UnescapeDataString(s) : s;
        }

        void Write(string key, string value)
        {
            lock (sync)
            {
                XElement s = Section(true);
                s.Elements("add").Where(x => (string)x.Attribute("key") == key).Remove();
                if (value != null) s.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value)));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (StreamWriter w = new StreamWriter(file, false, new UTF8Encoding(false))) doc.Save(w);
                stamp = File.GetLastWriteTimeUtc(file);
            }
        }

        public string appSettings(string key) { return appSettings(key, string.Empty, false, enumEnType.None, false); }

        /// <summary> The setting converted to T (cStatic.Parse), or defaultValue when missing or not convertible; saveDefault stores the default of a missing key. </summary>
        public T appSettings<T>(string key, T defaultValue = default(T), bool saveDefault = false, enumEnType type = enumEnType.None)
        {
            string s = Read(key, type);
            if (s == null && saveDefault) appSettingsAddOrUpdate(key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture), type);
            return s == null ? defaultValue : cStatic.Parse(s, defaultValue);
        }

        /// <summary> The setting as text; an empty value counts as missing unless allowEmpty. </summary>
        public string appSettings(string key, string defaultValue, bool saveDefault, enumEnType type, bool allowEmpty)
        {
            string s = Read(key, type);
            if (s == null && saveDefault) appSettingsAddOrUpdate(key, defaultValue, type);
            return s == null || (!allowEmpty && s.Trim().Length == 0) ? defaultValue : s;
        }

        public void appSettingsAddOrUpdate(string key, string value, enumEnType type = enumEnType.None)
        {
            Store(type).Write(key, Escaped(type) ? Uri.EscapeDataString(value ?? string.Empty) : value ?? string.Empty);
        }

        public void appSettingsDelete(string key) { Write(key, null); }

        public bool IsWritable
        {
            get
            {
                try
                {
                    if (!File.Exists(file)) return cStatic.IsWriteableDirectory(Path.GetDirectoryName(file));
                    using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) return true;
                }
                catch { return false; }
            }
        }

        /// <summary> The remembered user name. </summary>
        public static string u
        {
            get { return currentConfig.appSettings("u"); }
            set { currentConfig.appSettingsAddOrUpdate("u", value); }
        }

        /// <summary> The remembered password, stored EnFast-coded. </summary>
        public static string p
        {
            get { try { return Encrypt.DeFast(currentConfig.appSettings("p")); } catch { return string.Empty; } }
            set { currentConfig.appSettingsAddOrUpdate("p", Encrypt.EnFast(value)); }
        }

        public static string uMD5 { get { return Encrypt.EnMD5(u); } }

        /// <summary> Minutes a server answer stays fresh in the cache (setting "CacheTimeout"). </summary>
        public static double CacheTimeout { get { return currentConfig.appSettings("CacheTimeout", 60d); } }

        public static string logDirFullPath { get { return Path.Combine(cStatic.BaseFolder, "log"); } }
    }
}

namespace System.Data.Cool.Coding
{
    public enum enumEnType { None, Escape, Unescape, 全机共享 }
    public enum enumJsonFormat { Minimize, Indented }
    public enum enumProp { Text, Visible, Enabled }

    /// <summary> Reversible codings: EnMD5 = XOR with "dalsatec" as lower-case hex, EnFast = XOR with "selleria" and a check byte as Base64. </summary>
    public static class Encrypt
    {
        static readonly byte[] K1 = Encoding.UTF8.GetBytes("dalsatec"), K2 = Encoding.UTF8.GetBytes("selleria");

        static byte[] Xor(byte[] b, byte[] k)
        {
            for (int i = 0; i < b.Length; i++) b[i] ^= k[i % k.Length];
            return b;
        }

        public static string EnMD5(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Xor(Encoding.UTF8.GetBytes(s ?? string.Empty), K1)) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public static string DeMD5(string hex)
        {
            if (hex == null || hex.Length % 2 != 0) throw new FormatException("not an EnMD5 text");
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b[i])) throw new FormatException("not an EnMD5 text");
            return Encoding.UTF8.GetString(Xor(b, K1));
        }

        /// <summary> XOR with "selleria" and a check byte (0x5A plus the sum of the coded bytes), as Base64. </summary>
        public static string EnFast(string s)
        {
            byte[] b = Xor(Encoding.UTF8.GetBytes((s ?? string.Empty) + "\0"), K2);
            b[b.Length - 1] = 0x5A;
            for (int i = 0; i < b.Length - 1; i++) b[b.Length - 1] += b[i];
            return Convert.ToBase64String(b);
        }

        /// <summary> Refuses (FormatException) a text that EnFast didn't make. </summary>
        public static string DeFast(string s)
        {
            byte[] b = Convert.FromBase64String(s);
            string t = b.Length == 0 ? null : Encoding.UTF8.GetString(Xor(b, K2), 0, b.Length - 1);
            if (EnFast(t) != s) throw new FormatException("Not an EnFast text.");
            return t;
        }
    }

    /// <summary> This machine. </summary>
    public class pcInfo
    {
        static string code;

        /// <summary> Upper-case hex MD5 of /etc/machine-id (or of machine name + processor count where there is none). </summary>
        public static string HardwareCode
        {
            get
            {
                if (code == null)
                {
                    string src = null;
                    foreach (string f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                        try { if (File.Exists(f)) { src = File.ReadAllText(f).Trim(); if (src.Length > 0) break; } }
                        catch { }
                    if (string.IsNullOrEmpty(src)) src = Environment.MachineName + Environment.ProcessorCount;
                    using (MD5 md5 = MD5.Create())
                        code = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(src))).Replace("-", string.Empty);
                }
                return code;
            }
        }

        public string ToString(bool minimize)
        {
            return cStatic.AppendAsJson(null, minimize ? enumJsonFormat.Minimize : enumJsonFormat.Indented,
                "hdcode", HardwareCode, "MachineName", Environment.MachineName, "OS", Environment.OSVersion.VersionString,
                "User", Environment.UserName, "ProcessorCount", Environment.ProcessorCount, "Is64", Environment.Is64BitOperatingSystem).ToString();
        }

        public override string ToString() { return ToString(true); }
    }

    public static class valConst
    {
        /// <summary> Build time of the program: the last write time of its assembly file. </summary>
        public static readonly DateTime assemblyDateTime = BuildTime();

        public static string assemblyDateTimeStr { get { return assemblyDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); } }

        static DateTime BuildTime()
        {
            try { return File.GetLastWriteTime(typeof(valConst).Assembly.Location); }
            catch { return DateTime.Today; }
        }
    }
}
