/*
 * Dialog that asks for a media URL and offers earlier entries from the urlHistory setting in a
 * drop-down. The constructor loads the semicolon-separated list, and OK writes it back with the
 * new address added. The caller reads the trimmed address from Tag after an OK close.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace coolMPlayer
{
    public class frmURL : System.Windows.Skins.Forms.FormEx
    {
        private System.Windows.Forms.ComboBox URL;
        private System.Windows.Skins.Forms.ButtonEx btnOK;
        private System.Windows.Skins.Forms.ButtonEx btnCancel;

        private StringBuilder sb = new StringBuilder(1024);
        private System.ComponentModel.IContainer components = null;

        public frmURL()
        {
            InitializeComponent();
            string[] ss = System.Data.Cool.config.currentConfig.appSettings("urlHistory", "http://media.example/2012/course/d879dd10f73d86c5/f062936a96d3c8bd/sample.mp4", false, System.Data.Cool.Coding.enumEnType.Escape, false).Split(';');
            if (ss != null && ss.Length > 0)
            {
                string s;
                // Walks the stored list from its end, so the last stored entry becomes the first
                // item. Blank entries and repeats are skipped and also left out of sb.
                for (int i = ss.Length - 1; i >= 0; i--)
                {
                    s = ss[i];
                    if (!System.Data.Cool.Coding.cStatic.IsNullOrWhiteSpace(s) && !URL.Items.Contains(s))
                    {
                        System.Data.Cool.Coding.cStatic.Append(sb, s, ";");
                        URL.Items.Add(s);
                    }

                }
            }
            // With no usable history, a built-in sample address is shown. Otherwise the first item
            // is preselected.
            if (URL.Items.Count == 0)
                URL.Text = "http://media.example/cy/0d0ac36d86fe29ab/20111105-06/sample.mp4";
            else
                URL.SelectedIndex = 0;

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            URL.Text = string.Empty;
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Tag = URL.Text.Trim();
            // History is saved only if at least one entry was loaded. The new address is appended
            // even if it is already listed, and the repeat is dropped on the next load.
            if (sb != null && sb.Length > 1)
            {
                sb.Append(this.Tag);
                System.Data.Cool.config.currentConfig.appSettingsAddOrUpdate("urlHistory", sb.ToString(), System.Data.Cool.Coding.enumEnType.Escape);
            }
            this.Close();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.URL = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Skins.Forms.ButtonEx();
            this.btnCancel = new System.Windows.Skins.Forms.ButtonEx();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // URL
            // 
            this.URL.FormattingEnabled = true;
            this.URL.Location = new System.Drawing.Point(16, 40);
            this.URL.Name = "URL";
            this.URL.Size = new System.Drawing.Size(471, 20);
            this.URL.TabIndex = 0;
            this.toolTip.SetToolTip(this.URL, "1、直接填写URL；\r\n2、填写 DOZ_DATABASE.FS_NewsClass.ClassID值\r\n");
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.ControlState = System.Windows.Skins.Forms.ControlState.Normal;
            this.btnOK.Location = new System.Drawing.Point(324, 88);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 26);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.ControlState = System.Windows.Skins.Forms.ControlState.Normal;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(405, 88);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmURL
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.CanResize = false;
            this.ClientSize = new System.Drawing.Size(496, 130);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.URL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmURL";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "打开URL";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
