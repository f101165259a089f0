namespace First
{
    partial class InstallMenu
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.statusText = new System.Windows.Forms.Label();
            this.pacmapBox = new System.Windows.Forms.PictureBox();
            this.installerBox = new System.Windows.Forms.PictureBox();
            this.copyingBox = new System.Windows.Forms.PictureBox();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.exitText = new System.Windows.Forms.Label();
            this.copyingItem = new First.CopyingBox(this.components);
            this.pacmapItem = new First.PacmapBox(this.components);
            this.progressItem = new First.ProgressBox(this.components);
            this.contentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pacmapBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.installerBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.copyingBox)).BeginInit();
            this.statusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.BackColor = System.Drawing.Color.Black;
            this.contentPanel.Controls.Add(this.statusText);
            this.contentPanel.Controls.Add(this.pacmapBox);
            this.contentPanel.Controls.Add(this.installerBox);
            this.contentPanel.Controls.Add(this.copyingBox);
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Margin = new System.Windows.Forms.Padding(6);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(480, 115);
            this.contentPanel.TabIndex = 0;
            this.contentPanel.Visible = false;
            // 
            // statusText
            // 
            this.statusText.ForeColor = System.Drawing.Color.White;
            this.statusText.Location = new System.Drawing.Point(3, 81);
            this.statusText.Name = "statusText";
            this.statusText.Size = new System.Drawing.Size(474, 20);
            this.statusText.TabIndex = 3;
            this.statusText.Text = "...";
            this.statusText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pacmapBox
            // 
            this.pacmapBox.Location = new System.Drawing.Point(293, 46);
            this.pacmapBox.Name = "pacmapBox";
            this.pacmapBox.Size = new System.Drawing.Size(32, 32);
            this.pacmapBox.TabIndex = 1;
            this.pacmapBox.TabStop = false;
            // 
            // installerBox
            // 
            this.installerBox.BackgroundImage = global::First.Properties.Resources.system_installer;
            this.installerBox.Location = new System.Drawing.Point(153, 46);
            this.installerBox.Name = "installerBox";
            this.installerBox.Size = new System.Drawing.Size(32, 32);
            this.installerBox.TabIndex = 0;
            this.installerBox.TabStop = false;
            // 
            // copyingBox
            // 
            this.copyingBox.Location = new System.Drawing.Point(175, 34);
            this.copyingBox.Name = "copyingBox";
            this.copyingBox.Size = new System.Drawing.Size(128, 32);
            this.copyingBox.TabIndex = 2;
            this.copyingBox.TabStop = false;
            // 
            // statusPanel
            // 
            this.statusPanel.BackColor = System.Drawing.Color.Black;
            this.statusPanel.Controls.Add(this.exitText);
            this.statusPanel.Location = new System.Drawing.Point(0, 121);
            this.statusPanel.Margin = new System.Windows.Forms.Padding(0);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(480, 31);
            this.statusPanel.TabIndex = 1;
            // 
            // exitText
            // 
            this.exitText.ForeColor = System.Drawing.Color.White;
            this.exitText.Location = new System.Drawing.Point(427, 9);
            this.exitText.Margin = new System.Windows.Forms.Padding(0);
            this.exitText.Name = "exitText";
            this.exitText.Size = new System.Drawing.Size(46, 15);
            this.exitText.TabIndex = 0;
            this.exitText.Text = "Exit";
            this.exitText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.exitText.Visible = false;
            this.exitText.Click += new System.EventHandler(this.exitText_Click);
            this.exitText.MouseEnter += new System.EventHandler(this.exitText_MouseEnter);
            this.exitText.MouseLeave += new System.EventHandler(this.exitText_MouseLeave);
            // 
            // pacmapItem
            // 
            this.pacmapItem.IsStandard = true;
            // 
            // InstallMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.contentPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "InstallMenu";
            this.Size = new System.Drawing.Size(480, 152);
            this.Enter += new System.EventHandler(this.InstallMenu_Enter);
            this.contentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pacmapBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.installerBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.copyingBox)).EndInit();
            this.statusPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.Panel statusPanel;
        private System.Windows.Forms.PictureBox installerBox;
        private System.Windows.Forms.PictureBox copyingBox;
        private System.Windows.Forms.PictureBox pacmapBox;
        private CopyingBox copyingItem;
        private System.Windows.Forms.Label statusText;
        private PacmapBox pacmapItem;
        private ProgressBox progressItem;
        private System.Windows.Forms.Label exitText;
    }
}
