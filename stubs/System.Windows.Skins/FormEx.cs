// Stand-in for the maker's skin library System.Windows.Skins (namespace System.Windows.Skins.Forms): the skinned form FormEx.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Skins.Forms.Theme;

namespace System.Windows.Skins.Forms
{
    /// <summary> A form in the theme's colours: a caption band (icon, title, help button) atop the client area, a thin border, the layout area inside. </summary>
    public class FormEx : Form, ISupportInitialize
    {
        /// <summary> Height of the caption band the designers leave free at the top. </summary>
        public const int CaptionHeight = 28;
        const int Border = 4;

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
            ApplySkin();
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
                    helpButton = new ButtonEx { Text = "?", Size = new Size(22, 22), TabStop = false, Anchor = AnchorStyles.Top | AnchorStyles.Right };
                    helpButton.Location = new Point(ClientSize.Width - helpButton.Width - Border, 3);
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
                .Select(c => c.Left).DefaultIfEmpty(ClientSize.Width - Border).Min();
            TextRenderer.DrawText(g, Text, Font, new Rectangle(x, 0, right - x, CaptionHeight), ThemeManager.TextColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
