#nullable enable

namespace Velrovo.Platform.SelfUpdate
{
    partial class frmMissedMsiUpdate
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMissedMsiUpdate));
            picLauncher = new System.Windows.Forms.PictureBox();
            lblAdminUpdateHeader = new System.Windows.Forms.Label();
            lblAdminUpdateInfo = new System.Windows.Forms.Label();
            lblAdminDownload = new System.Windows.Forms.Label();
            llDownload = new System.Windows.Forms.LinkLabel();
            lblNoAdmin = new System.Windows.Forms.Label();
            cmdOK = new System.Windows.Forms.Button();
            progress = new System.Windows.Forms.ProgressBar();
            picCancel = new System.Windows.Forms.PictureBox();
            panProgress = new System.Windows.Forms.Panel();
            panButtons = new System.Windows.Forms.Panel();
            cmdClose = new System.Windows.Forms.Button();
            cmdExplorer = new System.Windows.Forms.Button();
            cmdInstall = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)picLauncher).BeginInit();
            ((System.ComponentModel.ISupportInitialize)picCancel).BeginInit();
            panProgress.SuspendLayout();
            panButtons.SuspendLayout();
            SuspendLayout();
            // 
            // picLauncher
            // 
            picLauncher.Image = (System.Drawing.Image)resources.GetObject("picLauncher.Image");
            picLauncher.Location = new System.Drawing.Point(15, 12);
            picLauncher.Name = "picLauncher";
            picLauncher.Size = new System.Drawing.Size(48, 48);
            picLauncher.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            picLauncher.TabIndex = 0;
            picLauncher.TabStop = false;
            // 
            // lblAdminUpdateHeader
            // 
            lblAdminUpdateHeader.AutoSize = true;
            lblAdminUpdateHeader.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblAdminUpdateHeader.Location = new System.Drawing.Point(89, 12);
            lblAdminUpdateHeader.Name = "lblAdminUpdateHeader";
            lblAdminUpdateHeader.Size = new System.Drawing.Size(212, 13);
            lblAdminUpdateHeader.TabIndex = 0;
            lblAdminUpdateHeader.Text = "Administrative update required";
            // 
            // lblAdminUpdateInfo
            // 
            lblAdminUpdateInfo.Location = new System.Drawing.Point(89, 36);
            lblAdminUpdateInfo.Name = "lblAdminUpdateInfo";
            lblAdminUpdateInfo.Size = new System.Drawing.Size(375, 63);
            lblAdminUpdateInfo.TabIndex = 1;
            lblAdminUpdateInfo.Text = "The app has been updated to version $LOCAL$ successfully.\r\n\r\nThere is a newer version available on the server ($LATEST$), but the installation requires an adminstrator.";
            // 
            // lblAdminDownload
            // 
            lblAdminDownload.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblAdminDownload.Location = new System.Drawing.Point(12, 120);
            lblAdminDownload.Name = "lblAdminDownload";
            lblAdminDownload.Size = new System.Drawing.Size(648, 35);
            lblAdminDownload.TabIndex = 2;
            lblAdminDownload.Text = "If you have administrative priviledges, you may use this link to download and install the latest .msi version:";
            // 
            // llDownload
            // 
            llDownload.AutoSize = true;
            llDownload.Location = new System.Drawing.Point(46, 153);
            llDownload.Name = "llDownload";
            llDownload.Size = new System.Drawing.Size(89, 13);
            llDownload.TabIndex = 3;
            llDownload.TabStop = true;
            llDownload.Text = ".msi download";
            llDownload.LinkClicked += llDownload_LinkClicked;
            // 
            // lblNoAdmin
            // 
            lblNoAdmin.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblNoAdmin.Location = new System.Drawing.Point(12, 188);
            lblNoAdmin.Name = "lblNoAdmin";
            lblNoAdmin.Size = new System.Drawing.Size(648, 35);
            lblNoAdmin.TabIndex = 5;
            lblNoAdmin.Text = "If you can not download and install the msi, please inform your administrator to perform this task for you.";
            // 
            // cmdOK
            // 
            cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cmdOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cmdOK.Location = new System.Drawing.Point(256, 231);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(141, 23);
            cmdOK.TabIndex = 6;
            cmdOK.Text = "&OK";
            cmdOK.UseVisualStyleBackColor = true;
            cmdOK.Click += cmdClose_Click;
            // 
            // progress
            // 
            progress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            progress.Location = new System.Drawing.Point(3, 7);
            progress.Name = "progress";
            progress.Size = new System.Drawing.Size(518, 12);
            progress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            progress.TabIndex = 0;
            // 
            // picCancel
            // 
            picCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            picCancel.Image = (System.Drawing.Image)resources.GetObject("picCancel.Image");
            picCancel.Location = new System.Drawing.Point(526, 5);
            picCancel.Name = "picCancel";
            picCancel.Size = new System.Drawing.Size(16, 16);
            picCancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            picCancel.TabIndex = 7;
            picCancel.TabStop = false;
            picCancel.Click += picCancel_Click;
            // 
            // panProgress
            // 
            panProgress.Controls.Add(picCancel);
            panProgress.Controls.Add(progress);
            panProgress.Location = new System.Drawing.Point(49, 147);
            panProgress.Name = "panProgress";
            panProgress.Size = new System.Drawing.Size(548, 26);
            panProgress.TabIndex = 4;
            panProgress.Visible = false;
            // 
            // panButtons
            // 
            panButtons.Controls.Add(cmdClose);
            panButtons.Controls.Add(cmdExplorer);
            panButtons.Controls.Add(cmdInstall);
            panButtons.Location = new System.Drawing.Point(106, 228);
            panButtons.Name = "panButtons";
            panButtons.Size = new System.Drawing.Size(441, 29);
            panButtons.TabIndex = 7;
            panButtons.Visible = false;
            // 
            // cmdClose
            // 
            cmdClose.Location = new System.Drawing.Point(297, 3);
            cmdClose.Name = "cmdClose";
            cmdClose.Size = new System.Drawing.Size(141, 23);
            cmdClose.TabIndex = 2;
            cmdClose.Text = "&Close";
            cmdClose.UseVisualStyleBackColor = true;
            cmdClose.Click += cmdClose_Click;
            // 
            // cmdExplorer
            // 
            cmdExplorer.Location = new System.Drawing.Point(150, 3);
            cmdExplorer.Name = "cmdExplorer";
            cmdExplorer.Size = new System.Drawing.Size(141, 23);
            cmdExplorer.TabIndex = 1;
            cmdExplorer.Text = "Show in E&xplorer";
            cmdExplorer.UseVisualStyleBackColor = true;
            cmdExplorer.Click += cmdExplorer_Click;
            // 
            // cmdInstall
            // 
            cmdInstall.Location = new System.Drawing.Point(3, 3);
            cmdInstall.Name = "cmdInstall";
            cmdInstall.Size = new System.Drawing.Size(141, 23);
            cmdInstall.TabIndex = 0;
            cmdInstall.Text = "&Install now";
            cmdInstall.UseVisualStyleBackColor = true;
            cmdInstall.Click += cmdInstall_Click;
            // 
            // frmMissedMsiUpdate
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(672, 269);
            ControlBox = false;
            Controls.Add(panButtons);
            Controls.Add(panProgress);
            Controls.Add(cmdOK);
            Controls.Add(lblNoAdmin);
            Controls.Add(llDownload);
            Controls.Add(lblAdminDownload);
            Controls.Add(lblAdminUpdateInfo);
            Controls.Add(lblAdminUpdateHeader);
            Controls.Add(picLauncher);
            Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmMissedMsiUpdate";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Update";
            TopMost = true;
            KeyDown += frmMissedMsiUpdate_KeyDown;
            ((System.ComponentModel.ISupportInitialize)picLauncher).EndInit();
            ((System.ComponentModel.ISupportInitialize)picCancel).EndInit();
            panProgress.ResumeLayout(false);
            panProgress.PerformLayout();
            panButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox picLauncher;
        private System.Windows.Forms.Label lblAdminUpdateHeader;
        private System.Windows.Forms.Label lblAdminUpdateInfo;
        private System.Windows.Forms.Label lblAdminDownload;
        private System.Windows.Forms.LinkLabel llDownload;
        private System.Windows.Forms.Label lblNoAdmin;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.ProgressBar progress;
        private System.Windows.Forms.PictureBox picCancel;
        private System.Windows.Forms.Panel panProgress;
        private System.Windows.Forms.Panel panButtons;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.Button cmdExplorer;
        private System.Windows.Forms.Button cmdInstall;
    }
}
