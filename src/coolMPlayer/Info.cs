/*
 * Holds the player's process-wide playback state in static fields: which player executable to
 * launch, the current URL, duration, length, volume, video flag and frame size. MpvExeFullPath
 * finds the executable lazily, and isMpv reads that path to tell player kinds apart by file size.
 * FileName builds a display title from the current video, or from JSON fetched by an id taken from
 * the URL's file name. ResetInfo is the only shown place that creates Prop and loads the volume
 * from config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Cool.Coding;

public static class Info
{
    /// <summary>
    /// FileName fetches this JSON only while it is blank, so a stored value is reused for later
    /// titles until something overwrites it.
    /// </summary>
    public static string jenJSON;
    static string mpvExeFullPath;
    static string url;
    static double duration;
    static double totalLength;
    static int volume;
    static bool hasVideo;
    static int width;
    static int height;
    public static Dictionary<string, string> Prop;
    public static string ConfigFile;

    internal static string LoginToken = null;
    internal static bool isLogined { get { return !(cStatic.IsNullOrWhiteSpace(LoginToken)); } }
    public static string MpvExeFullPath
    {
        get
        {
            // Re-resolves when the cached path is blank or the file no longer exists, trying the
            // configured path and then three fixed names in order; if none exists, the last
            // candidate is still returned.
            if (cStatic.IsNullOrWhiteSpace(mpvExeFullPath) || !File.Exists(mpvExeFullPath))
            {
                mpvExeFullPath = cStatic.GetFullPath(System.Data.Cool.config.currentConfig.appSettings<string>("MplayerExePath"), false);
                if (!File.Exists(mpvExeFullPath))
                    mpvExeFullPath = cStatic.GetFullPath("mpv233.exe", false);

                if (!File.Exists(mpvExeFullPath))
                    mpvExeFullPath = cStatic.GetFullPath("bfq233.exe", false);

                if (!File.Exists(mpvExeFullPath))
                    mpvExeFullPath = cStatic.GetFullPath("mplayer2.exe", false);
            }
            return mpvExeFullPath;
        }
        set
        {
            // Only existing paths ending in ".exe" are stored and saved to config; a
            // case-sensitive check rejects ".EXE", and rejected values are ignored without error.
            value = cStatic.GetFullPath(value, false);
            if (File.Exists(value) && value.EndsWith(".exe"))
                System.Data.Cool.config.currentConfig.appSettingsAddOrUpdate("MplayerExePath", mpvExeFullPath = value);
        }
    }

    public static bool isMpv
    {
        get
        {
            // A missing executable gives false rather than an exception.
            if (File.Exists(MpvExeFullPath))
            {
                using (System.IO.FileStream fs = System.IO.File.OpenRead(MpvExeFullPath))
                    return fs.Length != 15688704L;//15688704是mplayer2的长度
            }
            else
                return false;
        }
    }
    #region 属性
    public static string FileName
    {
        get
        {
            try
            {
                if (coolMPlayer.VideoPlayerHelper.current.shipin != null)
                    return coolMPlayer.VideoPlayerHelper.current.shipin.FileName;
                // For a Url ending in "/12345.mp4" this yields "12345", which is used as the id
                // for the JSON fetch; a value not above zero skips the fetch.
                string filename = System.IO.Path.GetFileNameWithoutExtension(Url);
                long vod_id;
                if (cStatic.IsNullOrWhiteSpace(jenJSON))
                {
                    vod_id = cStatic.Parse(filename, -1L);
                    if (vod_id > 0L)
                    {
                        jenJSON = coolMPlayer.VideoPlayerHelper.GetVideoJson(vod_id);
                    }
                }
                long orders = jenJSON.GetValueFromJsonAs("Orders", 0L);
                string fn = jenJSON.GetValueFromJson("Subject", filename, enumEnType.Unescape);

                // With Orders 3 and Subject "Intro" the title becomes "3.Intro"; without a Subject
                // the bare file name is used, and any exception returns an empty string.
                if (orders > 0L)
                {
                    fn = cStatic.Concat(orders, '.', fn);
                }
                return fn;
            }
            catch
            {
                return string.Empty;
            }
        }
    }

    public static string Url
    {
        get { return url; }
        set { url = value; }
    }

    public static double Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    public static double TotalLength
    {
        get { return totalLength; }
        set { totalLength = value; }
    }

    public static int Volume
    {
        get { return volume; }
        set { volume = value; }
    }

    public static bool HasVideo
    {
        get { return hasVideo; }
        set { hasVideo = value; }
    }

    public static int Width
    {
        get { return width; }
        set { width = value; }
    }

    public static int Height
    {
        get { return height; }
        set { height = value; }
    }
    #endregion
    public static PlayStates PlayState = PlayStates.Unidentified;


    public static void ResetInfo()
    {
        Info.Prop = new Dictionary<string, string>();
        Info.TotalLength = 0d;
        Info.Duration = 0d;
        Info.PlayState = PlayStates.Unidentified;
        Info.Volume = System.Data.Cool.config.currentConfig.appSettings<int>("Volume", 67);
        Info.HasVideo = true;
        Info.Width = 0;
        Info.Height = 0;
    }
}
