#nullable enable

using System.Windows.Forms;

namespace Velrovo.Platform.SelfUpdate
{
    partial class frmWhatsNew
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWhatsNew));
            www = new Microsoft.Web.WebView2.WinForms.WebView2();
            cmdHome = new Button();
            ((System.ComponentModel.ISupportInitialize)www).BeginInit();
            SuspendLayout();
            // 
            // www
            // 
            www.AllowExternalDrop = true;
            www.CreationProperties = null;
            www.DefaultBackgroundColor = System.Drawing.Color.White;
            www.Dock = DockStyle.Fill;
            www.Location = new System.Drawing.Point(0, 0);
            www.Margin = new Padding(4, 3, 4, 3);
            www.MinimumSize = new System.Drawing.Size(23, 23);
            www.Name = "www";
            www.Size = new System.Drawing.Size(747, 692);
            www.TabIndex = 0;
            www.ZoomFactor = 1D;
            www.NavigationStarting += www_NavigationStarting;
            // 
            // cmdHome
            // 
            cmdHome.AutoSize = true;
            cmdHome.BackColor = System.Drawing.SystemColors.Window;
            cmdHome.FlatAppearance.BorderSize = 0;
            cmdHome.FlatStyle = FlatStyle.Flat;
            cmdHome.Image = (System.Drawing.Image)resources.GetObject("cmdHome.Image");
            cmdHome.Location = new System.Drawing.Point(0, 0);
            cmdHome.Margin = new Padding(4, 3, 4, 3);
            cmdHome.Name = "cmdHome";
            cmdHome.Size = new System.Drawing.Size(88, 51);
            cmdHome.TabIndex = 1;
            cmdHome.UseVisualStyleBackColor = false;
            cmdHome.Visible = false;
            cmdHome.Click += cmdHome_Click;
            cmdHome.MouseLeave += cmdHome_MouseLeave;
            // 
            // frmWhatsNew
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(747, 692);
            Controls.Add(cmdHome);
            Controls.Add(www);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(763, 731);
            Name = "frmWhatsNew";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "What's new";
            TopMost = true;
            ((System.ComponentModel.ISupportInitialize)www).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion


        private Microsoft.Web.WebView2.WinForms.WebView2 www;
        private Button cmdHome;
    }
}
