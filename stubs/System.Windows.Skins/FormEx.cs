// Stand-in for the maker's skin library System.Windows.Skins (namespace System.Windows.Skins.Forms): the skinned form FormEx.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Skins.Forms.Theme;

namespace System.Windows.Skins.Forms
{
    /// <summary> A skinned window: the native window has no frame (its size is all drawn area); the skin paints a caption band
    /// (icon, title, help, minimize, maximize and close buttons) atop the client area and a thin border, the layout area inside.
    /// Dragging the caption band moves the form; where FormBorderStyle and CanResize allow it, dragging an edge resizes it and
    /// the maximize button or a double click on the band maximizes and restores it. It previews the keys of its controls (KeyPreview). </summary>
    public class FormEx : Form, ISupportInitialize
    {
        /// <summary> Height of the caption band the designers leave free at the top. </summary>
        public const int CaptionHeight = 28;
        const int Border = 4, Box = 16;
        const int WS_BORDER = 0x00800000, WS_DLGFRAME = 0x00400000, WS_THICKFRAME = 0x00040000;
        const int WS_EX_DLGMODALFRAME = 0x1, WS_EX_WINDOWEDGE = 0x100, WS_EX_CLIENTEDGE = 0x200, WS_EX_STATICEDGE = 0x20000;

        [Flags]
        enum Hit { None = 0, Left = 1, Top = 2, Right = 4, Bottom = 8, Caption = 16, Minimize = 32, Maximize = 64, Close = 128 }
        Hit pressed, hover;
        Point pressMouse;
        Rectangle pressBounds, restoreBounds;

        /// <summary> The tool tips of the form's controls (the designers call toolTip.SetToolTip). </summary>
        protected internal ToolTip toolTip = new ToolTip();

        bool canResize = true, initializing;
        Size minimumClientSize;
        string helpText;
        ButtonEx helpButton;
        Color skinBackColor = Color.Empty;

        public FormEx()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            KeyPreview = true;
            ApplySkin();
        }

        /// <summary> The skin draws the frame: the native window gets none (no caption, no border), whatever FormBorderStyle says. </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style &= ~(WS_BORDER | WS_DLGFRAME | WS_THICKFRAME);
                cp.ExStyle &= ~(WS_EX_DLGMODALFRAME | WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE | WS_EX_STATICEDGE);
                return cp;
            }
        }

        /// <summary> The skin keeps the designer's pixel layout: no scaling by the system font (the designers' layouts count pixels). </summary>
        protected override bool ScaleChildren { get { return false; } }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) { }

        bool Sizable
        {
            get { return canResize && (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow); }
        }

        /// <summary> The caption's buttons, from the right: close, maximize, minimize (as ControlBox, MaximizeBox, MinimizeBox allow). </summary>
        Rectangle BoxOf(Hit which)
        {
            if (!ControlBox) return Rectangle.Empty;
            int x = ClientSize.Width - Border;
            foreach (Hit h in new[] { Hit.Close, Hit.Maximize, Hit.Minimize })
            {
                if (h == Hit.Maximize && !(MaximizeBox && Sizable) || h == Hit.Minimize && !MinimizeBox) continue;
                x -= Box;
                if (h == which) return new Rectangle(x, (CaptionHeight - Box) / 2, Box, Box);
            }
            return which == Hit.None ? new Rectangle(x, 0, 0, 0) : Rectangle.Empty;
        }

        Hit HitTest(Point p)
        {
            foreach (Hit h in new[] { Hit.Close, Hit.Maximize, Hit.Minimize })
                if (BoxOf(h).Contains(p)) return h;
            Hit hit = Hit.None;
            if (Sizable && WindowState == FormWindowState.Normal)
            {
                if (p.X < Border) hit |= Hit.Left;
                if (p.X >= ClientSize.Width - Border) hit |= Hit.Right;
                if (p.Y < Border) hit |= Hit.Top;
                if (p.Y >= ClientSize.Height - Border) hit |= Hit.Bottom;
            }
            return hit == Hit.None && p.Y < CaptionHeight ? Hit.Caption : hit;
        }

        /// <summary> Maximizes to the working area of the form's screen, or restores the bounds it had before. </summary>
        void ToggleMaximize()
        {
            Rectangle wa = Screen.FromControl(this).WorkingArea;
            if (Bounds == wa && !restoreBounds.IsEmpty) Bounds = restoreBounds;
            else
            {
                restoreBounds = Bounds;
                Bounds = wa;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (helpButton != null) helpButton.Location = new Point(BoxOf(Hit.None).X - Box - 2, (CaptionHeight - Box) / 2);
            base.OnLayout(levent);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            pressed = HitTest(e.Location);
            pressMouse = MousePosition;
            pressBounds = Bounds;
            if (e.Clicks == 2 && pressed == Hit.Caption && MaximizeBox && Sizable)
            {
                pressed = Hit.None;
                ToggleMaximize();
            }
            Capture = pressed != Hit.None;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int dx = MousePosition.X - pressMouse.X, dy = MousePosition.Y - pressMouse.Y;
            Rectangle r = pressBounds;
            if (pressed == Hit.Caption) Location = new Point(r.X + dx, r.Y + dy);
            else if (pressed != Hit.None && pressed < Hit.Caption)
            {
                Size min = new Size(Math.Max(MinimumSize.Width, 120), Math.Max(MinimumSize.Height, CaptionHeight + 2 * Border));
                if ((pressed & Hit.Left) != 0) r = Rectangle.FromLTRB(Math.Min(r.Left + dx, r.Right - min.Width), r.Top, r.Right, r.Bottom);
                if ((pressed & Hit.Right) != 0) r.Width = Math.Max(min.Width, r.Width + dx);
                if ((pressed & Hit.Top) != 0) r = Rectangle.FromLTRB(r.Left, Math.Min(r.Top + dy, r.Bottom - min.Height), r.Right, r.Bottom);
                if ((pressed & Hit.Bottom) != 0) r.Height = Math.Max(min.Height, r.Height + dy);
                Bounds = r;
            }
            else if (pressed == Hit.None)
            {
                Hit h = HitTest(e.Location);
                Cursor = h == (Hit.Left | Hit.Top) || h == (Hit.Right | Hit.Bottom) ? Cursors.SizeNWSE
                    : h == (Hit.Right | Hit.Top) || h == (Hit.Left | Hit.Bottom) ? Cursors.SizeNESW
                    : h == Hit.Left || h == Hit.Right ? Cursors.SizeWE : h == Hit.Top || h == Hit.Bottom ? Cursors.SizeNS : Cursors.Default;
                if (h > Hit.Caption != hover > Hit.Caption || h > Hit.Caption && h != hover) Invalidate(new Rectangle(0, 0, ClientSize.Width, CaptionHeight));
                hover = h;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Hit h = pressed;
            pressed = Hit.None;
            Capture = false;
            if (h <= Hit.Caption || !BoxOf(h).Contains(e.Location)) return;
            if (h == Hit.Close) Close();
            else if (h == Hit.Minimize) WindowState = FormWindowState.Minimized;
            else ToggleMaximize();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hover > Hit.Caption) Invalidate(new Rectangle(0, 0, ClientSize.Width, CaptionHeight));
            hover = Hit.None;
            if (pressed == Hit.None) Cursor = Cursors.Default;
        }

        /// <summary> False: the user can't resize or maximize the form. </summary>
        [DefaultValue(true)]
        public bool CanResize
        {
            get { return canResize; }
            set
            {
                canResize = value;
                if (!value && (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow))
                    FormBorderStyle = FormBorderStyle == FormBorderStyle.Sizable ? FormBorderStyle.FixedSingle : FormBorderStyle.FixedToolWindow;
                if (!value) MaximizeBox = false;
            }
        }

        /// <summary> The smallest client area; raises MinimumSize to match. </summary>
        public Size MinimumClientSize
        {
            get { return minimumClientSize; }
            set
            {
                minimumClientSize = value;
                Size s = SizeFromClientSize(value);
                MinimumSize = new Size(Math.Max(MinimumSize.Width, s.Width), Math.Max(MinimumSize.Height, s.Height));
            }
        }

        /// <summary> Tool tip of the caption's "?" button (shown once set), which raises HelpButtonClicked. </summary>
        public string HelpButtonToolTipText
        {
            get { return helpText; }
            set
            {
                helpText = value;
                if (helpButton == null)
                {
                    helpButton = new ButtonEx { Text = "?", Size = new Size(Box, Box), TabStop = false, Anchor = AnchorStyles.Top | AnchorStyles.Right };
                    helpButton.Click += (s, e) => OnHelpButtonClicked(new CancelEventArgs());
                    Controls.Add(helpButton);
                    helpButton.BringToFront();
                }
                helpButton.Visible = !string.IsNullOrEmpty(value);
                toolTip.SetToolTip(helpButton, value);
            }
        }

        /// <summary> The area inside the caption band and the border, where docked controls go. </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle r = base.DisplayRectangle;
                return Rectangle.FromLTRB(r.Left + Border, r.Top + CaptionHeight, Math.Max(r.Left + Border, r.Right - Border),
                    Math.Max(r.Top + CaptionHeight, r.Bottom - Border));
            }
        }

        void ISupportInitialize.BeginInit() { initializing = true; }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            ApplySkin();
        }

        /// <summary> Takes the theme's colours (a back colour set by the designer is kept) and repaints. </summary>
        protected internal virtual void ApplySkin()
        {
            if (initializing) return;
            if (BackColor == skinBackColor || skinBackColor.IsEmpty && BackColor == DefaultBackColor)
                BackColor = skinBackColor = ThemeManager.BaseColor;
            Invalidate(true);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate(new Rectangle(0, 0, ClientSize.Width, CaptionHeight));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var band = new Rectangle(0, 0, ClientSize.Width, CaptionHeight);
            if (band.Width <= 0) return;
            using (var b = new LinearGradientBrush(band, ThemeManager.CaptionColor, BackColor, LinearGradientMode.Vertical))
                g.FillRectangle(b, band);
            using (var p = new Pen(ThemeManager.Shade(BackColor, 0.25f)))
                g.DrawRectangle(p, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            int x = 8;
            if (ShowIcon && Icon != null)
            {
                g.DrawIcon(Icon, new Rectangle(x, (CaptionHeight - 16) / 2, 16, 16));
                x += 22;
            }
            // the title runs up to the first control placed in the band (menus, buttons)
            int right = Controls.Cast<Control>().Where(c => c.Visible && c.Top < CaptionHeight && c.Left > x)
                .Select(c => c.Left).DefaultIfEmpty(BoxOf(Hit.None).X).Min();
            TextRenderer.DrawText(g, Text, Font, new Rectangle(x, 0, right - x, CaptionHeight), ThemeManager.TextColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            foreach (Hit h in new[] { Hit.Close, Hit.Maximize, Hit.Minimize })
            {
                Rectangle r = BoxOf(h);
                if (r.IsEmpty) continue;
                if (h == hover)
                    using (var b = new SolidBrush(h == Hit.Close ? Color.FromArgb(200, 40, 40) : ThemeManager.ButtonColor(ControlState.Hover)))
                        g.FillRectangle(b, r);
                using (var p = new Pen(ThemeManager.TextColor, 1.5f))
                {
                    r.Inflate(-4, -4);
                    if (h == Hit.Close) { g.DrawLine(p, r.Left, r.Top, r.Right, r.Bottom); g.DrawLine(p, r.Left, r.Bottom, r.Right, r.Top); }
                    else if (h == Hit.Minimize) g.DrawLine(p, r.Left, r.Bottom, r.Right, r.Bottom);
                    else g.DrawRectangle(p, r);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
