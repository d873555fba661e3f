// Stand-in for the maker's skin library System.Windows.Skins (namespace System.Windows.Skins.Forms): MessageBoxEx, the skinned message box.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Skins.Forms.Theme;

namespace System.Windows.Skins.Forms
{
    /// <summary> A modal message box (Text = caption, the message in a label, one button per answer).
    /// A timeout in seconds (0 = none) closes it with the default button's DialogResult. </summary>
    public class MessageBoxEx : FormEx
    {
        readonly Label message;
        readonly Button[] buttons;
        readonly Button defaultButton;
        readonly Icon icon;
        readonly Timer timer;
        int secondsLeft;

        MessageBoxEx(string text, string caption, MessageBoxButtons kind, MessageBoxIcon mbIcon, MessageBoxDefaultButton def, int timeout)
        {
            Text = caption ?? "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            KeyPreview = true;
            icon = IconOf(mbIcon);

            int left = icon == null ? 20 : 64, top = CaptionHeight + 18;
            message = new Label { Text = text ?? "", AutoSize = true, MaximumSize = new Size(460, 0), ForeColor = ThemeManager.TextColor,
                BackColor = Color.Transparent, UseMnemonic = false, Location = new Point(left, top) };
            Controls.Add(message);
            // Mono's AutoSize label keeps one line's height under MaximumSize: size it to the wrapped text (long words broken) itself
            Size textSize = TextRenderer.MeasureText(message.Text, message.Font, new Size(460, 0), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
            message.AutoSize = false;
            message.Size = textSize;

            buttons = ButtonsOf(kind).Select(a => new ButtonEx { Text = a.Item1, DialogResult = a.Item2, Size = new Size(75, 26) }).ToArray<Button>();
            int index = def == MessageBoxDefaultButton.Button3 ? 2 : def == MessageBoxDefaultButton.Button2 ? 1 : 0;
            defaultButton = buttons[index < buttons.Length ? index : 0];
            AcceptButton = defaultButton;
            CancelButton = buttons.FirstOrDefault(b => b.DialogResult == DialogResult.Cancel) ?? (buttons.Length == 1 ? buttons[0] : null);

            int rowWidth = buttons.Length * 83 - 8;
            int width = Math.Max(Math.Max(left + textSize.Width + 24, rowWidth + 40), 300);
            int y = Math.Max(top + textSize.Height, icon == null ? 0 : top + 32) + 22;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Location = new Point(width - 16 - rowWidth + i * 83, y);
                buttons[i].TabIndex = i;
                Controls.Add(buttons[i]);
            }
            ClientSize = new Size(width, y + 26 + 14);

            secondsLeft = timeout;
            if (timeout > 0)
            {
                timer = new Timer { Interval = 1000 };
                timer.Tick += (s, e) =>
                {
                    if (--secondsLeft > 0) { Invalidate(new Rectangle(0, y, width, 40)); return; }
                    timer.Stop();
                    DialogResult = defaultButton.DialogResult;
                };
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            defaultButton.Focus();
            if (timer != null) timer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (icon != null) e.Graphics.DrawIcon(icon, new Rectangle(20, message.Top, 32, 32));
            if (timer != null && secondsLeft > 0)
                TextRenderer.DrawText(e.Graphics, secondsLeft + " 秒后自动关闭", Font, new Point(16, buttons[0].Top + 6), Color.Gray);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // closed with the window's close box: a box with one button answers with it, as MessageBox does
            if (DialogResult == DialogResult.Cancel && buttons.Length == 1) DialogResult = buttons[0].DialogResult;
            if (timer != null) timer.Stop();
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && timer != null) timer.Dispose();
            base.Dispose(disposing);
        }

        static Tuple<string, DialogResult>[] ButtonsOf(MessageBoxButtons kind)
        {
            Func<string, DialogResult, Tuple<string, DialogResult>> b = Tuple.Create;
            switch (kind)
            {
                case MessageBoxButtons.OKCancel: return new[] { b("确定", DialogResult.OK), b("取消", DialogResult.Cancel) };
                case MessageBoxButtons.YesNo: return new[] { b("是", DialogResult.Yes), b("否", DialogResult.No) };
                case MessageBoxButtons.YesNoCancel: return new[] { b("是", DialogResult.Yes), b("否", DialogResult.No), b("取消", DialogResult.Cancel) };
                case MessageBoxButtons.RetryCancel: return new[] { b("重试", DialogResult.Retry), b("取消", DialogResult.Cancel) };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { b("中止", DialogResult.Abort), b("重试", DialogResult.Retry), b("忽略", DialogResult.Ignore) };
                default: return new[] { b("确定", DialogResult.OK) };
            }
        }

        static Icon IconOf(MessageBoxIcon i)
        {
            switch (i)
            {
                case MessageBoxIcon.Asterisk: return SystemIcons.Information;
                case MessageBoxIcon.Exclamation: return SystemIcons.Warning;
                case MessageBoxIcon.Hand: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                default: return null;
            }
        }

        /// <summary> Shows the box modally on the calling thread (a thread without a message loop gets the dialog's own) and returns the answer. </summary>
        static DialogResult ShowBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def, long timeout)
        {
            using (var box = new MessageBoxEx(text, caption, buttons, icon, def, (int)Math.Max(0, Math.Min(timeout, int.MaxValue))))
                return box.ShowDialog();
        }

        const MessageBoxButtons OK = MessageBoxButtons.OK;
        const MessageBoxIcon None = MessageBoxIcon.None;
        const MessageBoxDefaultButton B1 = MessageBoxDefaultButton.Button1;
        const string Tip = "提示";

        public static DialogResult Show(string text) { return ShowBox(text, Tip, OK, None, B1, 0); }
        public static DialogResult Show(string text, string caption) { return ShowBox(text, caption, OK, None, B1, 0); }
        public static DialogResult Show(string text, int timeoutSeconds) { return ShowBox(text, Tip, OK, None, B1, timeoutSeconds); }
        public static DialogResult Show(string text, string caption, int timeoutSeconds) { return ShowBox(text, caption, OK, None, B1, timeoutSeconds); }
        public static DialogResult Show(string text, string caption, uint timeoutSeconds) { return ShowBox(text, caption, OK, None, B1, timeoutSeconds); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return ShowBox(text, caption, buttons, icon, B1, 0); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, int timeoutSeconds) { return ShowBox(text, caption, buttons, icon, B1, timeoutSeconds); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) { return ShowBox(text, caption, buttons, icon, defaultButton, 0); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, int timeoutSeconds) { return ShowBox(text, caption, buttons, icon, defaultButton, timeoutSeconds); }
    }
}
