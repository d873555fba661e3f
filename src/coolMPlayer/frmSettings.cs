/*
 * Dialog that edits the player settings held in static fields of VideoPlayerHelper: the
 * constructor copies the current values into the controls, OK writes them back trimmed and closes
 * with DialogResult.OK, and Cancel closes without writing anything. The save-directory list is
 * filled from cStatic.GetTempFolderList and stored as an index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Cool.Coding;

namespace coolMPlayer
{
    /// <summary>选项设置：VideoPlayerHelper 的播放器设置（vo、ao、缓存、参数、视频服务器、下载目录）</summary>
    public class frmSettings : System.Windows.Skins.Forms.FormEx
    {
        private TextBox txtVo;
        private TextBox txtAo;
        private NumericUpDown numCache;
        private TextBox txtArgs;
        private NumericUpDown numServer;
        private ComboBox cbxSaveDir;
        private System.Windows.Skins.Forms.ButtonEx btnOK;
        private System.Windows.Skins.Forms.ButtonEx btnCancel;
        private System.ComponentModel.IContainer components = null;

        public frmSettings()
        {
            InitializeComponent();
            txtVo.Text = VideoPlayerHelper.vo;
            txtAo.Text = VideoPlayerHelper.ao;
            // Clamped to the control's 320..102400 range first, since NumericUpDown.Value throws
            // outside it; e.g. a stored 100 shows as 320.
            numCache.Value = Math.Max(numCache.Minimum, Math.Min(numCache.Maximum, VideoPlayerHelper.cache));
            txtArgs.Text = VideoPlayerHelper.mplayerArgs;
            numServer.Value = VideoPlayerHelper.videoServerIndex;
            List<string> folders = cStatic.GetTempFolderList(false);
            if (folders != null) foreach (string f in folders) cbxSaveDir.Items.Add(f);
            // A stored index beyond the list falls back to the first folder.
            if (cbxSaveDir.Items.Count > 0)
                cbxSaveDir.SelectedIndex = VideoPlayerHelper.videoSaveDirIndex < cbxSaveDir.Items.Count ? VideoPlayerHelper.videoSaveDirIndex : 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            VideoPlayerHelper.vo = txtVo.Text.Trim();
            VideoPlayerHelper.ao = txtAo.Text.Trim();
            // Taken as KiB by MPlayer.BuildArgs for --demuxer-max-bytes.
            VideoPlayerHelper.cache = (int)numCache.Value;
            VideoPlayerHelper.mplayerArgs = txtArgs.Text.Trim();
            VideoPlayerHelper.videoServerIndex = (int)numServer.Value;
            // The stored index is kept when nothing is selected, e.g. with an empty folder list.
            if (cbxSaveDir.SelectedIndex > -1) VideoPlayerHelper.videoSaveDirIndex = cbxSaveDir.SelectedIndex;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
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

        private void AddLabel(string text, int y)
        {
            System.Windows.Skins.Forms.LabelEx l = new System.Windows.Skins.Forms.LabelEx();
            l.AutoSize = true;
            l.Location = new System.Drawing.Point(16, y + 4);
            l.Text = text;
            this.Controls.Add(l);
        }

        private void InitializeComponent()
        {
            this.txtVo = new TextBox();
            this.txtAo = new TextBox();
            this.numCache = new NumericUpDown();
            this.txtArgs = new TextBox();
            this.numServer = new NumericUpDown();
            this.cbxSaveDir = new ComboBox();
            this.btnOK = new System.Windows.Skins.Forms.ButtonEx();
            this.btnCancel = new System.Windows.Skins.Forms.ButtonEx();
            ((System.ComponentModel.ISupportInitialize)(this.numCache)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.AddLabel("视频输出(vo)：", 40);
            this.AddLabel("音频输出(ao)：", 70);
            this.AddLabel("缓存大小(KB)：", 100);
            this.AddLabel("播放器参数：", 130);
            this.AddLabel("视频服务器：", 160);
            this.AddLabel("视频保存目录：", 190);
            // 
            // txtVo
            // 
            this.txtVo.Location = new System.Drawing.Point(120, 40);
            this.txtVo.Name = "txtVo";
            this.txtVo.Size = new System.Drawing.Size(160, 21);
            this.txtVo.TabIndex = 0;
            this.toolTip.SetToolTip(this.txtVo, "播放器的视频输出驱动，例如 x11、gpu、direct3d");
            // 
            // txtAo
            // 
            this.txtAo.Location = new System.Drawing.Point(120, 70);
            this.txtAo.Name = "txtAo";
            this.txtAo.Size = new System.Drawing.Size(160, 21);
            this.txtAo.TabIndex = 1;
            this.toolTip.SetToolTip(this.txtAo, "播放器的音频输出驱动，例如 pulse、alsa、dsound");
            // 
            // numCache
            // 
            this.numCache.Increment = new decimal(new int[] { 64, 0, 0, 0 });
            this.numCache.Location = new System.Drawing.Point(120, 100);
            this.numCache.Maximum = new decimal(new int[] { 102400, 0, 0, 0 });
            this.numCache.Minimum = new decimal(new int[] { 320, 0, 0, 0 });
            this.numCache.Name = "numCache";
            this.numCache.Size = new System.Drawing.Size(100, 21);
            this.numCache.TabIndex = 2;
            this.numCache.Value = new decimal(new int[] { 512, 0, 0, 0 });
            // 
            // txtArgs
            // 
            this.txtArgs.Location = new System.Drawing.Point(120, 130);
            this.txtArgs.Name = "txtArgs";
            this.txtArgs.Size = new System.Drawing.Size(370, 21);
            this.txtArgs.TabIndex = 3;
            this.toolTip.SetToolTip(this.txtArgs, "附加给播放器的命令行参数");
            // 
            // numServer
            // 
            this.numServer.Location = new System.Drawing.Point(120, 160);
            this.numServer.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numServer.Name = "numServer";
            this.numServer.Size = new System.Drawing.Size(60, 21);
            this.numServer.TabIndex = 4;
            this.toolTip.SetToolTip(this.numServer, "0：默认服务器；1-10：第 N 号视频服务器");
            // 
            // cbxSaveDir
            // 
            this.cbxSaveDir.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxSaveDir.Location = new System.Drawing.Point(120, 190);
            this.cbxSaveDir.Name = "cbxSaveDir";
            this.cbxSaveDir.Size = new System.Drawing.Size(370, 20);
            this.cbxSaveDir.TabIndex = 5;
            this.toolTip.SetToolTip(this.cbxSaveDir, "下载的视频保存到此目录");
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.ControlState = System.Windows.Skins.Forms.ControlState.Normal;
            this.btnOK.Location = new System.Drawing.Point(334, 260);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 26);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.ControlState = System.Windows.Skins.Forms.ControlState.Normal;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(415, 260);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmSettings
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.CanResize = false;
            this.ClientSize = new System.Drawing.Size(506, 300);
            this.Controls.Add(this.txtVo);
            this.Controls.Add(this.txtAo);
            this.Controls.Add(this.numCache);
            this.Controls.Add(this.txtArgs);
            this.Controls.Add(this.numServer);
            this.Controls.Add(this.cbxSaveDir);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "选项设置";
            ((System.ComponentModel.ISupportInitialize)(this.numCache)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
