/*
 * Feedback chat window: on load it shows the user identifier and any stored contact, then starts a
 * 6-second timer that polls the server for the latest reply. Each poll with a new reply, and each
 * successful post, goes through writeMsgList, which appends a timestamped, colored entry to the
 * read-only history. The field dtReply is shared by the timer callback and writeMsgList, so a
 * reply with the same timestamp is written only once. Posting checks the message and contact,
 * saves the contact when a login token exists, and disables the button until the upload callback
 * reports back.
 */
using System;
using System.Data;
using System.Drawing;
using System.Net;
using System.Timers;
using System.Text;
using System.Windows.Skins.Forms;
using System.Net.Cache;
using System.Windows.Forms;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;


namespace coolMPlayer
{
    public class frmIM : FormEx
    {
        /// <summary>
        /// Falls back to a fixed placeholder when config.u is blank, so the identifier line is
        /// never empty on the name side.
        /// </summary>
        private string userName;
        private TextBox txtUserInfo;
        private TextBox txtMsg;
        private ButtonEx btnPost;
        private LabelEx labAdmin;
        /// <summary>
        /// Timestamp of the last server reply written to the history; a polled reply whose dtReply
        /// equals this is skipped.
        /// </summary>
        private DateTime dtReply;
        private TextBox txtLink;
        private RichTextBox txtMsgList;
        private IContainer components;

        public frmIM()
        {

            InitializeComponent();
        }
        private void frmIM_Load(object sender, EventArgs e)
        {
            this.txtUserInfo.BackColor = Color.FromArgb(32, 33, 34);

            this.userName = config.u;

            if (cStatic.IsNullOrWhiteSpace(userName))
                userName = "未登录用户";

            this.txtUserInfo.Text = string.Format("您的用户标识：{0}_{1}", userName, pcInfo.HardwareCode);

            // The saved contact is fetched only with a login token; otherwise txtLink starts empty
            // and must be typed before posting.
            if (Info.LoginToken != null)
                this.txtLink.Text = VideoPlayerHelper.dbGet<string>(VideoPlayerHelper.enumRap.用户联系方式, string.Empty, Info.LoginToken);

            // With the default AutoReset this System.Timers.Timer fires every 6000 ms on a
            // thread-pool thread, because no SynchronizingObject is set.
            System.Timers.Timer t = new System.Timers.Timer(6000);

            t.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);

            t.Start();

            this.FormClosed += delegate { t.Dispose(); };   //关闭窗口后不再向服务器取回复
        }

        void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on each timer tick off the UI thread; every control update is left to
            // writeMsgList.
            string url = cStatic.GetServerUrl("f&u={0}", Info.LoginToken);

            string srcJson = cStatic.GetHtmlSrcByUrl(url);

            // DateTime.MinValue is the fallback when dtReply is missing or unreadable, and the
            // check below treats it as no reply. Example: if two polls return the same timestamp,
            // the first writes it and stores it in this.dtReply; the second sees equality and
            // writes nothing.
            DateTime dtReply = cStatic.GetValueFromJsonAs<DateTime>(srcJson, "dtReply", DateTime.MinValue);

            if (dtReply > DateTime.MinValue && dtReply != this.dtReply)
            {
                string reply = cStatic.GetValueFromJson(srcJson, "reply", "");

                writeMsgList(true, dtReply, reply);
            }
        }

        /// <summary>
        /// isAuthor true means a reply from the server, drawn in blue and recorded in dtReply;
        /// false means the user's own post, drawn in gray. Blank messages return before any state
        /// changes.
        /// </summary>
        private void writeMsgList(bool isAuthor, DateTime now, string msg)
        {
            if (cStatic.IsNullOrWhiteSpace(msg))
                return;

            // Set outside the invoked block, so the duplicate check in t_Elapsed rests on this
            // field, not on the history text.
            if (isAuthor)
                this.dtReply = now;

            winInvoker.Invoke(this, () =>
            {
                // Moving the caret to the end makes the color and font set next apply to the
                // appended header, not to earlier text.
                int strLength = this.txtMsgList.Text.Length;
                if (strLength > 0) this.txtMsgList.SelectionStart = strLength;

                this.txtMsgList.SelectionColor = (isAuthor ? Color.Blue : Color.Gray);

                this.txtMsgList.SelectionFont = new Font("宋体", 10.5f);

                this.txtMsgList.AppendText(string.Format(isAuthor ? "velvarix {0}\r\n" : "我 {0}\r\n", now.ToString("yyyy-MM-dd HH:mm:ss")));

                // Restores the control's own font so the message body does not use the header
                // font.
                this.txtMsgList.SelectionFont = this.txtMsgList.Font;

                // The text is passed through Encrypt.DeFast; if that throws, it is shown as
                // received.
                try
                {
                    msg = Encrypt.DeFast(msg);
                }
                catch
                {
                }

                this.txtMsgList.AppendText(msg);
                this.txtMsgList.AppendText(Environment.NewLine);
                this.txtMsgList.AppendText(Environment.NewLine);
                this.txtMsgList.ScrollToCaret();
            }, 0.0);
        }

        /// <summary>
        /// Checks run in order: the message must be non-blank, then the contact must be at least 5
        /// characters ("abcd" fails, "abcde" passes).
        /// </summary>
        private void btnPost_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.txtMsg.Text == null || this.txtMsg.Text.Trim().Length < 1)
                {
                    MessageBoxEx.Show("暂不支持无字天书哦~~~", "亲，要端正态度！", 2); this.txtMsg.Focus(); return;
                }

                if (this.txtLink.Text == null || this.txtLink.Text.Length < 5)
                {
                    MessageBoxEx.Show("请输入有效的联系方式！", 2); this.txtLink.Focus(); return;
                }

                // The contact is saved before the upload starts, so it is kept even if sending
                // fails.
                if (Info.LoginToken != null)
                    VideoPlayerHelper.dbSet(VideoPlayerHelper.enumRap.用户联系方式, this.txtLink.Text.Trim(), Info.LoginToken);

                // Message and contact are sent encoded with Encrypt.EnFast. The callback writes
                // the plain message to the history and clears the input only when the upload ended
                // without cancellation or error. Every outcome re-enables the button.
                Exception err = VideoPlayerHelper.UploadInfo(VideoPlayerHelper.argServer.toSelleria, false, false, delegate(object sender1, UploadValuesCompletedEventArgs e1)
                {
                    if (e1 != null && !e1.Cancelled && e1.Error == null)
                    {
                        writeMsgList(false, DateTime.Now, this.txtMsg.Text);

                        this.txtMsg.Clear();
                    }
                    else
                    {
                        MessageBoxEx.Show("发送失败，请稍后再试！", 3);
                    }

                    this.btnPost.Enabled = true;
                },
                  "msg", Encrypt.EnFast(this.txtMsg.Text), "link", Encrypt.EnFast(this.txtLink.Text));

                // A non-null result means the upload did not start, so the button stays usable;
                // otherwise it stays disabled until the callback runs.
                if (err != null)
                {
                    MessageBoxEx.Show(cStatic.GetDeepestExceptionMsg(err, 0), "出错啦：");

                    this.btnPost.Enabled = true;
                }
                else
                    this.btnPost.Enabled = false;
            }
            catch (Exception err)
            {
                // Catches anything thrown while checking, saving or starting the upload; the
                // button state is left as it was.
                MessageBoxEx.Show(cStatic.GetDeepestExceptionMsg(err,0), "出错啦：");
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The history box is anchored on all four sides so it takes up any resize. The message
        /// box, contact field and post button are anchored to the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmIM));
            this.txtUserInfo = new TextBox();
            this.txtMsg = new TextBox();
            this.btnPost = new ButtonEx();
            this.labAdmin = new LabelEx();
            this.txtLink = new TextBox();
            this.txtMsgList = new RichTextBox();
            ((ISupportInitialize)this).BeginInit();
            base.SuspendLayout();
            this.txtUserInfo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.txtUserInfo.BackColor = SystemColors.Control;
            this.txtUserInfo.BorderStyle = BorderStyle.None;
            this.txtUserInfo.CausesValidation = false;
            this.txtUserInfo.ForeColor = SystemColors.Info;
            this.txtUserInfo.Location = new Point(4, 0x23);
            this.txtUserInfo.Name = "txtUserInfo";
            this.txtUserInfo.ReadOnly = true;
            this.txtUserInfo.Size = new Size(0x2a7, 14);
            this.txtUserInfo.TabIndex = 0;
            this.txtUserInfo.TabStop = false;
            this.txtMsg.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.txtMsg.Location = new Point(4, 0x138);
            this.txtMsg.Multiline = true;
            this.txtMsg.Name = "txtMsg";
            this.txtMsg.ScrollBars = ScrollBars.Vertical;
            this.txtMsg.Size = new Size(0x2a7, 0x3e);
            this.txtMsg.TabIndex = 1;
            base.toolTip.SetToolTip(this.txtMsg, "1、你可以在此畅所欲言，原则上不支持反党反社会主义，你懂的！\r\n2、若您执意发起反动、恶意言论，可能会被加入233网校黑名单");
            this.btnPost.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnPost.ControlState = ControlState.Normal;
            this.btnPost.Location = new Point(0x257, 0x17c);
            this.btnPost.Name = "btnPost";
            this.btnPost.Size = new Size(0x40, 0x1a);
            this.btnPost.TabIndex = 2;
            this.btnPost.Text = "提交(&S)";
            this.btnPost.UseVisualStyleBackColor = false;
            this.btnPost.Click += new EventHandler(this.btnPost_Click);
            this.labAdmin.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.labAdmin.AutoSize = true;
            this.labAdmin.BackColor = Color.Transparent;
            this.labAdmin.ForeColor = Color.Black;
            this.labAdmin.Location = new Point(6, 0x183);
            this.labAdmin.Name = "labAdmin";
            this.labAdmin.Size = new Size(0x65, 12);
            this.labAdmin.TabIndex = 3;
            this.labAdmin.Text = "联系方式（必填）";
            this.txtLink.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.txtLink.Location = new Point(0x71, 0x17f);
            this.txtLink.Name = "txtLink";
            this.txtLink.Size = new Size(0x1e0, 0x15);
            this.txtLink.TabIndex = 4;
            this.txtMsgList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.txtMsgList.Location = new Point(4, 0x37);
            this.txtMsgList.Name = "txtMsgList";
            this.txtMsgList.ReadOnly = true;
            this.txtMsgList.ScrollBars = RichTextBoxScrollBars.Vertical;
            this.txtMsgList.Size = new Size(0x2a7, 0xfb);
            this.txtMsgList.TabIndex = 5;
            this.txtMsgList.Text = "";
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x2a7, 0x1a6);
            base.Controls.Add(this.txtMsgList);
            base.Controls.Add(this.txtLink);
            base.Controls.Add(this.labAdmin);
            base.Controls.Add(this.btnPost);
            base.Controls.Add(this.txtMsg);
            base.Controls.Add(this.txtUserInfo);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "frmIM";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "233网校在线反馈";
            base.Load += new EventHandler(this.frmIM_Load);
            ((ISupportInitialize)this).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

    }
}
