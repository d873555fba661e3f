// Stands in for System.Data.Cool.Coding.jEn, the maker's encryption of downloaded videos (".dalsatec" files).
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace System.Data.Cool.Coding
{
    /// <summary>A jEn file: Magic, Int32 length + UTF-8 json header (the video's VideoInfo json, "hdcode" = the machine
    /// that downloaded it), then the video bytes XOR a key stream derived from the header.</summary>
    public static class jEn
    {
        static readonly byte[] Magic = Encoding.ASCII.GetBytes("DALSATEC-JEN1\n");
        static readonly object sync = new object();
        static string lastSrc, lastTemp;
        static DateTime lastStamp;

        static jEn()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => EnLast(false);
        }

        /// <summary>True only for an existing file that starts with the jEn magic and a readable header.</summary>
        public static bool IsJen(string path)
        {
            byte[] head;
            using (FileStream fs = Open(path, out head)) return fs != null;
        }

        /// <summary>The json header of a jEn file, null for anything else.</summary>
        public static string DeHeadInfo(string path)
        {
            byte[] head;
            using (FileStream fs = Open(path, out head)) return fs == null ? null : Encoding.UTF8.GetString(head);
        }

        /// <summary>Writes srcPlainFile as the jEn file destJenFile with json as its header.</summary>
        public static void Encrypt(string srcPlainFile, string destJenFile, string json)
        {
            byte[] head = Encoding.UTF8.GetBytes(json ?? string.Empty);
            using (FileStream src = File.OpenRead(srcPlainFile))
            using (FileStream dst = new FileStream(destJenFile, FileMode.Create, FileAccess.Write))
            {
                dst.Write(Magic, 0, Magic.Length);
                dst.Write(BitConverter.GetBytes(head.Length), 0, 4);
                dst.Write(head, 0, head.Length);
                Xor(src, dst, head);
            }
        }

        /// <summary>Decrypts a jEn file made on this machine into a temp copy under cStatic.TempFolder and returns its path
        /// (the same copy again for the same unchanged file); null for anything that isn't a jEn file of this machine.
        /// The copy is remembered until EnLast removes it.</summary>
        public static string DeToTempFolder(string path)
        {
            byte[] head;
            using (FileStream src = Open(path, out head))
            {
                if (src == null) return null;
                string json = Encoding.UTF8.GetString(head);
                if (cStatic.GetValueFromJson(json, "hdcode", string.Empty) != pcInfo.HardwareCode) return null;
                string full = Path.GetFullPath(path);
                DateTime stamp = File.GetLastWriteTimeUtc(full);
                lock (sync)
                {
                    if (full == lastSrc && stamp == lastStamp && File.Exists(lastTemp)) return lastTemp;
                    EnLast(false);
                    string ext = ".mp4";
                    try
                    {
                        string e = Path.GetExtension(cStatic.GetValueFromJson(json, "Url", string.Empty).Split('?')[0]);
                        if (e.Length > 1 && e.Length < 6) ext = e;
                    }
                    catch (ArgumentException) { }
                    string tmp = Path.Combine(cStatic.TempFolder, Path.GetFileNameWithoutExtension(path) + ".0001" + ext);
                    try
                    {
                        using (FileStream dst = new FileStream(tmp, FileMode.Create, FileAccess.Write)) Xor(src, dst, head);
                    }
                    catch
                    {
                        File.Delete(tmp);
                        throw;
                    }
                    lastSrc = full;
                    lastStamp = stamp;
                    lastTemp = tmp;
                    return tmp;
                }
            }
        }

        /// <summary>Removes the last temp copy made by DeToTempFolder. While the player still holds it,
        /// wait = true retries for about 3 s; otherwise it is kept and removed by a later call.</summary>
        public static void EnLast(bool wait)
        {
            lock (sync)
            {
                for (int i = 0; lastTemp != null; i++)
                {
                    try
                    {
                        File.Delete(lastTemp);
                        lastTemp = lastSrc = null;
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        if (!wait || i >= 10) return;
                        Thread.Sleep(300);
                    }
                }
            }
        }

        // Opens a jEn file positioned after its header; null when path is not one.
        static FileStream Open(string path, out byte[] head)
        {
            head = null;
            if (!File.Exists(path)) return null;
            FileStream fs = null;
            try
            {
                fs = File.OpenRead(path);
                byte[] b = new byte[Magic.Length + 4];
                if (fs.Read(b, 0, b.Length) == b.Length)
                {
                    int i = 0;
                    while (i < Magic.Length && b[i] == Magic[i]) i++;
                    int len = BitConverter.ToInt32(b, Magic.Length);
                    if (i == Magic.Length && len >= 0 && len <= Math.Min(1 << 20, fs.Length - fs.Position))
                    {
                        head = new byte[len];
                        if (fs.Read(head, 0, len) == len) return fs;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
            if (fs != null) fs.Dispose();
            head = null;
            return null;
        }

        // Copies src to dst, XOR-ing byte n with key[n % 32] ^ (n / 32): the key is the SHA-256 of the header.
        static void Xor(Stream src, Stream dst, byte[] head)
        {
            byte[] key;
            using (SHA256 sha = SHA256.Create()) key = sha.ComputeHash(head);
            byte[] buf = new byte[1 << 16];
            long pos = 0;
            int n;
            while ((n = src.Read(buf, 0, buf.Length)) > 0)
            {
                for (int i = 0; i < n; i++, pos++) buf[i] ^= (byte)(key[pos & 31] ^ (pos >> 5));
                dst.Write(buf, 0, n);
            }
        }
    }
}
