// Stand-in for the maker's skin library System.Windows.Skins (namespace System.Windows.Skins.Forms): ButtonEx, ControlState, LabelEx.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Skins.Forms.Theme;

namespace System.Windows.Skins.Forms
{
    /// <summary> The look a skinned control is painted in. </summary>
    public enum ControlState { Normal, Hover, Pressed }

    /// <summary> A button painted with the theme: rounded face whose shade follows ControlState (the mouse sets it). </summary>
    public class ButtonEx : Button
    {
        ControlState state = ControlState.Normal;

        public ButtonEx()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
        }

        public ControlState ControlState
        {
            get { return state; }
            set { if (state != value) { state = value; Invalidate(); } }
        }

        protected override void OnMouseEnter(EventArgs e) { ControlState = ControlState.Hover; base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { ControlState = ControlState.Normal; base.OnMouseLeave(e); }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) ControlState = ControlState.Pressed;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            ControlState = ClientRectangle.Contains(e.Location) ? ControlState.Hover : ControlState.Normal;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            PaintTransparentBackground(e);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var r = new Rectangle(0, 0, Width - 1, Height - 1);
            Color face = Enabled ? ThemeManager.ButtonColor(state) : ThemeManager.Shade(ThemeManager.BaseColor, 0.1f);
            using (var path = RoundRect(r, 4))
            {
                using (var b = new LinearGradientBrush(r, ThemeManager.Shade(face, 0.15f), face, LinearGradientMode.Vertical))
                    g.FillPath(b, path);
                bool marked = Focused || IsDefault;
                using (var p = new Pen(marked ? Color.FromArgb(36, 179, 240) : ThemeManager.Shade(face, 0.3f)))
                    g.DrawPath(p, path);
            }
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, Enabled ? ThemeManager.TextColor : Color.Gray,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        void PaintTransparentBackground(PaintEventArgs e)
        {
            Control c = this;
            while (c.BackColor.A < 255 && c.Parent != null) c = c.Parent;
            Color back = c.BackColor.A < 255 ? ThemeManager.BaseColor : c.BackColor;
            using (var b = new SolidBrush(back)) e.Graphics.FillRectangle(b, ClientRectangle);
        }

        internal static GraphicsPath RoundRect(Rectangle r, int radius)
        {
            var path = new GraphicsPath();
            int d = radius * 2;
            path.AddArc(r.Left, r.Top, d, d, 180, 90);
            path.AddArc(r.Right - d, r.Top, d, d, 270, 90);
            path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            path.AddArc(r.Left, r.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }

    /// <summary> A label drawn with a halo in the contrasting colour, so dark text stays readable on the dark skin. </summary>
    public class LabelEx : Label
    {
        public LabelEx()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var flags = TextFormatFlags.WordBreak | (UseMnemonic ? 0 : TextFormatFlags.NoPrefix);
            Color halo = ForeColor.GetBrightness() < 0.5f ? Color.FromArgb(235, 235, 235) : Color.Black;
            var r = ClientRectangle;
            if (Enabled)
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                        if (dx != 0 || dy != 0)
                            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(r.X + dx, r.Y + dy, r.Width, r.Height), halo, flags);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? ForeColor : Color.Gray, flags);
        }
    }
}
