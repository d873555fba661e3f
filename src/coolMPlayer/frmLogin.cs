/*
 * Login dialog: the constructor fills in the account from config, and fills in the password only
 * when the saved autoLogin setting is true. On a successful VideoPlayerHelper.Login it sets
 * Info.LoginToken, returns DialogResult.OK and saves the checkbox state. On failure the dialog
 * stays open and the title shows whether the credentials or the connection is at fault.
 */
using System;
using System.Drawing;
using System.Windows.Skins.Forms;
using System.Net.Cache;
using System.Windows.Forms;
using System.Data.Cool;
using System.Data.Cool.Coding;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;

namespace coolMPlayer
{
    public class frmLogin : FormEx
    {
        private ButtonEx btnLogin;
        private TextBox txtUid;
        private LabelEx label1;
        private LabelEx label2;
        private TextBox txtPwd;
        private ButtonEx btnCancel;
        private CheckBox autoLogin;
        private IContainer components;

        public frmLogin()
        {
            InitializeComponent();

            this.autoLogin.Checked = config.currentConfig.appSettings<bool>("autoLogin", false);
            this.txtUid.Text = config.u;

            if (autoLogin.Checked)
            {
                this.txtPwd.Text = config.p;
            }
        }

        internal void btnLogin_Click(object sender, EventArgs e)
        {
            if (cStatic.IsNullOrWhiteSpace(txtUid.Text))
            {
                MessageBoxEx.Show("请指定有效的用户名！", 1);
                txtUid.Focus();
                return;
            }

            string pwd = txtPwd.Text.Trim();

            // The trimmed account goes through cStatic.ToDBC, and that same string is used for
            // both Login and the EnMD5 token. Only the password is trimmed.
            string uid = cStatic.ToDBC(txtUid.Text.Trim());

            bool isOk = VideoPlayerHelper.Login(uid, pwd);

            // DialogResult is set before Close so the caller sees OK. The autoLogin setting is
            // stored as the bool's text, "True" or "False".
            if (isOk)
            {
                Info.LoginToken = Encrypt.EnMD5(uid);
                base.DialogResult = DialogResult.OK;

                config.currentConfig.appSettingsAddOrUpdate("autoLogin", this.autoLogin.Checked.ToString());

                this.Close();
            }
            else
                base.Text = cStatic.IsOnline ? "用户名或密码错误！" : "请检查Internet连接是否正常…";
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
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
        /// Login is the AcceptButton and Cancel the CancelButton, so Enter and Esc trigger them.
        /// Cancel also carries DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmLogin));
            this.btnLogin = new ButtonEx();
            this.txtUid = new TextBox();
            this.label1 = new LabelEx();
            this.label2 = new LabelEx();
            this.txtPwd = new TextBox();
            this.btnCancel = new ButtonEx();
            this.autoLogin = new CheckBox();
            ((ISupportInitialize)this).BeginInit();
            base.SuspendLayout();
            this.btnLogin.Location = new Point(0x47, 0x85);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(0x4b, 0x1a);
            this.btnLogin.TabIndex = 3;
            this.btnLogin.Text = "登录";
            this.btnLogin.UseVisualStyleBackColor = false;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            this.txtUid.Location = new Point(0x57, 40);
            this.txtUid.Name = "txtUid";
            this.txtUid.Size = new Size(0xf2, 0x15);
            this.txtUid.TabIndex = 0;
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.ForeColor = Color.Black;
            this.label1.Location = new Point(0x10, 0x2c);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x41, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "用户账号：";
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.ForeColor = Color.Black;
            this.label2.Location = new Point(0x10, 0x47);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x41, 12);
            this.label2.TabIndex = 6;
            this.label2.Text = "用户密码：";
            this.txtPwd.Location = new Point(0x57, 0x43);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new Size(0xf2, 0x15);
            this.txtPwd.TabIndex = 1;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(0xcd, 0x85);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(0x4b, 0x1a);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.autoLogin.AutoSize = true;
            this.autoLogin.BackColor = Color.Transparent;
            this.autoLogin.ForeColor = Color.FromArgb(0x83, 0xa9, 12);
            this.autoLogin.Location = new Point(0x12, 100);
            this.autoLogin.Name = "autoLogin";
            this.autoLogin.Size = new Size(180, 0x10);
            this.autoLogin.TabIndex = 2;
            this.autoLogin.Text = "记住密码，以便下次自动登录";
            this.autoLogin.UseVisualStyleBackColor = false;
            base.AcceptButton = this.btnLogin;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.btnCancel;
            base.CanResize = false;
            base.ClientSize = new Size(0x15f, 0xab);
            base.Controls.Add(this.autoLogin);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.txtPwd);
            base.Controls.Add(this.txtUid);
            base.Controls.Add(this.btnLogin);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmLogin";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "登录";
            ((ISupportInitialize)this).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
