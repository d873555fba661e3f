using System.Windows.Forms;

namespace coolMPlayer
{
    /// <summary> 播放速度：frmMain 里不可见的 NumericUpDown（0.1–4.0，步长 0.1），其 ValueChanged 改变 mpv 的速度 </summary>
    public class PlaySpeed : NumericUpDown
    {
    }
}
