namespace Velrovo.AutoUpdate.Launcher
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.lblAppName = new System.Windows.Forms.Label();
            this.progress = new System.Windows.Forms.ProgressBar();
            this.lblUpper = new System.Windows.Forms.Label();
            this.lblLower = new System.Windows.Forms.Label();
            this.progressLong = new System.Windows.Forms.ProgressBar();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdKill = new System.Windows.Forms.Button();
            this.lblRedBar = new System.Windows.Forms.Label();
            this.picProductIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picProductIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // lblAppName
            // 
            this.lblAppName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAppName.BackColor = System.Drawing.SystemColors.Window;
            this.lblAppName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppName.Location = new System.Drawing.Point(83, 12);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Size = new System.Drawing.Size(387, 43);
            this.lblAppName.TabIndex = 0;
            this.lblAppName.Text = "Application Name";
            this.lblAppName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblAppName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.lblAppName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            // 
            // progress
            // 
            this.progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progress.Location = new System.Drawing.Point(12, 97);
            this.progress.Maximum = 11;
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(529, 8);
            this.progress.Step = 1;
            this.progress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progress.TabIndex = 1;
            this.progress.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.progress.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            // 
            // lblUpper
            // 
            this.lblUpper.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUpper.AutoEllipsis = true;
            this.lblUpper.Location = new System.Drawing.Point(12, 78);
            this.lblUpper.Name = "lblUpper";
            this.lblUpper.Size = new System.Drawing.Size(529, 16);
            this.lblUpper.TabIndex = 2;
            this.lblUpper.Text = "Suche nach Updates...";
            this.lblUpper.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblUpper.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.lblUpper.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            // 
            // lblLower
            // 
            this.lblLower.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLower.AutoEllipsis = true;
            this.lblLower.Location = new System.Drawing.Point(12, 122);
            this.lblLower.Name = "lblLower";
            this.lblLower.Size = new System.Drawing.Size(529, 16);
            this.lblLower.TabIndex = 3;
            this.lblLower.Text = "0%";
            this.lblLower.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblLower.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.lblLower.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            // 
            // progressLong
            // 
            this.progressLong.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressLong.Location = new System.Drawing.Point(12, 111);
            this.progressLong.Name = "progressLong";
            this.progressLong.Size = new System.Drawing.Size(529, 8);
            this.progressLong.Step = 1;
            this.progressLong.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressLong.TabIndex = 4;
            this.progressLong.Visible = false;
            this.progressLong.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.progressLong.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Location = new System.Drawing.Point(443, 149);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(98, 23);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Visible = false;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdKill
            // 
            this.cmdKill.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdKill.Image = ((System.Drawing.Image)(resources.GetObject("cmdKill.Image")));
            this.cmdKill.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdKill.Location = new System.Drawing.Point(12, 149);
            this.cmdKill.Name = "cmdKill";
            this.cmdKill.Size = new System.Drawing.Size(172, 23);
            this.cmdKill.TabIndex = 6;
            this.cmdKill.Text = "&Kill processes";
            this.cmdKill.UseVisualStyleBackColor = true;
            this.cmdKill.Visible = false;
            this.cmdKill.Click += new System.EventHandler(this.cmdKill_Click);
            // 
            // lblRedBar
            // 
            this.lblRedBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRedBar.BackColor = System.Drawing.Color.Red;
            this.lblRedBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblRedBar.Location = new System.Drawing.Point(12, 97);
            this.lblRedBar.Name = "lblRedBar";
            this.lblRedBar.Size = new System.Drawing.Size(529, 8);
            this.lblRedBar.TabIndex = 7;
            this.lblRedBar.Visible = false;
            this.lblRedBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.lblRedBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            // 
            // picProductIcon
            // 
            this.picProductIcon.Location = new System.Drawing.Point(12, 12);
            this.picProductIcon.Name = "picProductIcon";
            this.picProductIcon.Size = new System.Drawing.Size(64, 64);
            this.picProductIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picProductIcon.TabIndex = 8;
            this.picProductIcon.TabStop = false;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(554, 184);
            this.ControlBox = false;
            this.Controls.Add(this.picProductIcon);
            this.Controls.Add(this.lblRedBar);
            this.Controls.Add(this.cmdKill);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.progressLong);
            this.Controls.Add(this.lblLower);
            this.Controls.Add(this.lblUpper);
            this.Controls.Add(this.progress);
            this.Controls.Add(this.lblAppName);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmMain_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.picProductIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblAppName;
        private System.Windows.Forms.ProgressBar progress;
        private System.Windows.Forms.Label lblUpper;
        private System.Windows.Forms.Label lblLower;
        private System.Windows.Forms.ProgressBar progressLong;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdKill;
        private System.Windows.Forms.Label lblRedBar;
        private System.Windows.Forms.PictureBox picProductIcon;
    }
}
