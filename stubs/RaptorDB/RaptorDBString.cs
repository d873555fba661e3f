// Stand-in for RaptorDB's RaptorDBString: a string key/value store kept in one file (an append-only log of ["key","value"] lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace RaptorDB
{
    public class RaptorDBString
    {
        private readonly string path;
        private readonly Dictionary<string, string> data;
        private readonly object sync = new object();

        /// <summary> Opens (or creates) the store at path; keys are compared as strings, ignoring case unless caseSensitive. </summary>
        public RaptorDBString(string path, bool caseSensitive)
        {
            this.path = Path.GetFullPath(path);
            data = new Dictionary<string, string>(caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
            string dir = Path.GetDirectoryName(this.path);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            if (!File.Exists(this.path)) return;
            foreach (string line in File.ReadAllLines(this.path, Encoding.UTF8))
            {
                string[] kv = JsonConvert.DeserializeObject<string[]>(line);
                data[kv[0]] = kv[1];
            }
        }

        private static string KeyOf(object key)
        {
            return Convert.ToString(key, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static string Line(string k, string v)
        {
            return JsonConvert.SerializeObject(new[] { k, v }) + "\n";
        }

        public bool Get(object key, out string value)
        {
            lock (sync) return data.TryGetValue(KeyOf(key), out value);
        }

        public T Get<T>(object key)
        {
            return Get(key, default(T));
        }

        /// <summary> The stored text converted to T (bool, int, long, double, string, enums …), or defaultValue when missing or not convertible. </summary>
        public T Get<T>(object key, T defaultValue)
        {
            string s;
            if (!Get(key, out s)) return defaultValue;
            Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (t == typeof(string)) return (T)(object)s;
            if (s == null) return defaultValue;
            s = s.Trim();
            try
            {
                if (t == typeof(bool)) return (T)(object)(s == "1" || (s != "0" && bool.Parse(s)));
                if (t.IsEnum) return (T)Enum.Parse(t, s, true);
                return (T)Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { return defaultValue; }
            catch (InvalidCastException) { return defaultValue; }
            catch (OverflowException) { return defaultValue; }
            catch (ArgumentException) { return defaultValue; }
        }

        /// <summary> Stores value as text and appends it to the file at once. </summary>
        public void Set(object key, object value)
        {
            string k = KeyOf(key);
            string v = value == null ? null
                : value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            lock (sync)
            {
                data[k] = v;
                using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] b = Encoding.UTF8.GetBytes(Line(k, v));
                    fs.Write(b, 0, b.Length);
                }
            }
        }
    }
}
