/// <summary> 播放器的播放状态（MPlayer 与 Info 共用） </summary>
public enum PlayStates
{
    Unidentified,
    Playing,
    Paused,
    Stopped,
    Ended
}
