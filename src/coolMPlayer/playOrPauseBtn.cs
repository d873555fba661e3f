/*
 * A PictureBox that draws its own round play or pause glyph into a fresh bitmap sized to the
 * control; toPlay and toPause redraw it and set IsPaused, which records only the last call.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace coolMPlayer
{
    /// <summary> 播放/暂停按钮：toPlay 显示“播放”图形（当前已暂停），toPause 显示“暂停”图形（当前在播放） </summary>
    public class playOrPauseBtn : PictureBox
    {
        /// <summary> 是否处于暂停（按钮显示“播放”） </summary>
        public bool IsPaused { get; set; }

        public void toPlay()
        {
            SetGlyph(true);
            IsPaused = true;
        }

        public void toPause()
        {
            SetGlyph(false);
            IsPaused = false;
        }

        private void SetGlyph(bool play)
        {
            // Falls back to 30 by 30 while the control has no size yet.
            int w = Width > 0 ? Width : 30, h = Height > 0 ? Height : 30;
            var bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            using (var fill = new SolidBrush(Color.FromArgb(64, 64, 64)))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.Transparent);
                // Diameter leaves a 1-pixel margin, e.g. 30 by 30 gives d = 28, x = y = 1 and r =
                // 7 for the glyph.
                int d = System.Math.Min(w, h) - 2;
                float x = (w - d) / 2f, y = (h - d) / 2f;
                g.FillEllipse(fill, x, y, d, d);
                float cx = w / 2f, cy = h / 2f, r = d / 4f;
                if (play)
                    g.FillPolygon(Brushes.White, new[] { new PointF(cx - r * 0.7f, cy - r), new PointF(cx - r * 0.7f, cy + r), new PointF(cx + r * 1.1f, cy) });
                else
                {
                    g.FillRectangle(Brushes.White, cx - r * 0.9f, cy - r, r * 0.6f, r * 2f);
                    g.FillRectangle(Brushes.White, cx + r * 0.3f, cy - r, r * 0.6f, r * 2f);
                }
            }
            Image old = Image;
            SizeMode = PictureBoxSizeMode.CenterImage;
            Image = bmp;
            // The old image is disposed only after the new one is set, so the box never paints a
            // disposed bitmap.
            if (old != null) old.Dispose();
        }
    }
}
