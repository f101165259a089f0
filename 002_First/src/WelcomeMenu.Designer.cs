namespace First
{
    partial class WelcomeMenu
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.leftPanel = new System.Windows.Forms.Panel();
            this.leftBox = new System.Windows.Forms.PictureBox();
            this.leftText = new System.Windows.Forms.Label();
            this.rightPanel = new System.Windows.Forms.Panel();
            this.rightBox = new System.Windows.Forms.PictureBox();
            this.rightText = new System.Windows.Forms.Label();
            this.contextPanel = new System.Windows.Forms.Panel();
            this.contentBox = new System.Windows.Forms.PictureBox();
            this.contentText = new System.Windows.Forms.Label();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.verText = new System.Windows.Forms.Label();
            this.statusText = new System.Windows.Forms.Label();
            this.exitButton = new First.ExitButton(this.components);
            this.homeButton = new First.HomeButton(this.components);
            this.installButton = new First.InstallButton(this.components);
            this.leftPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftBox)).BeginInit();
            this.rightPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightBox)).BeginInit();
            this.contextPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contentBox)).BeginInit();
            this.statusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // leftPanel
            // 
            this.leftPanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.leftPanel.BackColor = System.Drawing.Color.Black;
            this.leftPanel.Controls.Add(this.leftBox);
            this.leftPanel.Controls.Add(this.leftText);
            this.leftPanel.Location = new System.Drawing.Point(0, 0);
            this.leftPanel.Margin = new System.Windows.Forms.Padding(0);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.Size = new System.Drawing.Size(146, 123);
            this.leftPanel.TabIndex = 0;
            // 
            // leftBox
            // 
            this.leftBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.leftBox.Location = new System.Drawing.Point(42, 26);
            this.leftBox.Name = "leftBox";
            this.leftBox.Size = new System.Drawing.Size(64, 64);
            this.leftBox.TabIndex = 1;
            this.leftBox.TabStop = false;
            // 
            // leftText
            // 
            this.leftText.ForeColor = System.Drawing.Color.White;
            this.leftText.Location = new System.Drawing.Point(39, 82);
            this.leftText.Margin = new System.Windows.Forms.Padding(0);
            this.leftText.Name = "leftText";
            this.leftText.Size = new System.Drawing.Size(70, 31);
            this.leftText.TabIndex = 2;
            this.leftText.Text = "Homepage";
            this.leftText.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.leftText.Click += new System.EventHandler(this.homeButton_Click);
            this.leftText.MouseEnter += new System.EventHandler(this.text_MouseEnter);
            this.leftText.MouseLeave += new System.EventHandler(this.text_MouseLeave);
            // 
            // rightPanel
            // 
            this.rightPanel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.rightPanel.BackColor = System.Drawing.Color.Black;
            this.rightPanel.Controls.Add(this.rightBox);
            this.rightPanel.Controls.Add(this.rightText);
            this.rightPanel.Location = new System.Drawing.Point(334, 0);
            this.rightPanel.Margin = new System.Windows.Forms.Padding(0);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.Size = new System.Drawing.Size(146, 123);
            this.rightPanel.TabIndex = 1;
            // 
            // rightBox
            // 
            this.rightBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.rightBox.Location = new System.Drawing.Point(42, 26);
            this.rightBox.Name = "rightBox";
            this.rightBox.Size = new System.Drawing.Size(64, 64);
            this.rightBox.TabIndex = 0;
            this.rightBox.TabStop = false;
            // 
            // rightText
            // 
            this.rightText.ForeColor = System.Drawing.Color.White;
            this.rightText.Location = new System.Drawing.Point(58, 82);
            this.rightText.Margin = new System.Windows.Forms.Padding(0);
            this.rightText.Name = "rightText";
            this.rightText.Size = new System.Drawing.Size(33, 31);
            this.rightText.TabIndex = 1;
            this.rightText.Text = "Exit";
            this.rightText.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.rightText.Click += new System.EventHandler(this.exitButton_Click);
            this.rightText.MouseEnter += new System.EventHandler(this.text_MouseEnter);
            this.rightText.MouseLeave += new System.EventHandler(this.text_MouseLeave);
            // 
            // contextPanel
            // 
            this.contextPanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.contextPanel.BackColor = System.Drawing.Color.Black;
            this.contextPanel.Controls.Add(this.contentBox);
            this.contextPanel.Controls.Add(this.contentText);
            this.contextPanel.Location = new System.Drawing.Point(152, 0);
            this.contextPanel.Margin = new System.Windows.Forms.Padding(6);
            this.contextPanel.Name = "contextPanel";
            this.contextPanel.Size = new System.Drawing.Size(176, 123);
            this.contextPanel.TabIndex = 1;
            // 
            // contentBox
            // 
            this.contentBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.contentBox.Location = new System.Drawing.Point(56, 26);
            this.contentBox.Name = "contentBox";
            this.contentBox.Size = new System.Drawing.Size(64, 64);
            this.contentBox.TabIndex = 2;
            this.contentBox.TabStop = false;
            // 
            // contentText
            // 
            this.contentText.ForeColor = System.Drawing.Color.White;
            this.contentText.Location = new System.Drawing.Point(68, 82);
            this.contentText.Margin = new System.Windows.Forms.Padding(0);
            this.contentText.Name = "contentText";
            this.contentText.Size = new System.Drawing.Size(42, 31);
            this.contentText.TabIndex = 3;
            this.contentText.Text = "Install";
            this.contentText.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.contentText.Click += new System.EventHandler(this.installButton_Click);
            this.contentText.MouseEnter += new System.EventHandler(this.text_MouseEnter);
            this.contentText.MouseLeave += new System.EventHandler(this.text_MouseLeave);
            // 
            // statusPanel
            // 
            this.statusPanel.BackColor = System.Drawing.Color.Black;
            this.statusPanel.Controls.Add(this.verText);
            this.statusPanel.Controls.Add(this.statusText);
            this.statusPanel.Location = new System.Drawing.Point(0, 129);
            this.statusPanel.Margin = new System.Windows.Forms.Padding(0);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(480, 23);
            this.statusPanel.TabIndex = 2;
            // 
            // verText
            // 
            this.verText.Location = new System.Drawing.Point(371, 6);
            this.verText.Margin = new System.Windows.Forms.Padding(0);
            this.verText.Name = "verText";
            this.verText.Size = new System.Drawing.Size(104, 15);
            this.verText.TabIndex = 1;
            this.verText.Text = "ver ...";
            this.verText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // statusText
            // 
            this.statusText.AutoSize = true;
            this.statusText.ForeColor = System.Drawing.Color.White;
            this.statusText.Location = new System.Drawing.Point(4, 6);
            this.statusText.Margin = new System.Windows.Forms.Padding(0);
            this.statusText.Name = "statusText";
            this.statusText.Size = new System.Drawing.Size(16, 13);
            this.statusText.TabIndex = 0;
            this.statusText.Text = "...";
            // 
            // exitButton
            // 
            this.exitButton.Activated = false;
            this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));
            this.exitButton.Height = 64;
            this.exitButton.Left = 0;
            this.exitButton.Top = 0;
            this.exitButton.Width = 64;
            this.exitButton.MouseOn += new System.EventHandler(this.exitButton_MouseOn);
            this.exitButton.MouseOff += new System.EventHandler(this.exitButton_MouseOff);
            this.exitButton.MouseClick += new System.EventHandler(this.exitButton_Click);
            // 
            // homeButton
            // 
            this.homeButton.Activated = false;
            this.homeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));
            this.homeButton.Height = 64;
            this.homeButton.Left = 0;
            this.homeButton.Top = 0;
            this.homeButton.Width = 64;
            this.homeButton.MouseOn += new System.EventHandler(this.homeButton_MouseOn);
            this.homeButton.MouseOff += new System.EventHandler(this.homeButton_MouseOff);
            this.homeButton.MouseClick += new System.EventHandler(this.homeButton_Click);
            // 
            // installButton
            // 
            this.installButton.Activated = false;
            this.installButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));
            this.installButton.Height = 64;
            this.installButton.Left = 0;
            this.installButton.Top = 0;
            this.installButton.Width = 64;
            this.installButton.MouseOn += new System.EventHandler(this.installButton_MouseOn);
            this.installButton.MouseOff += new System.EventHandler(this.installButton_MouseOff);
            this.installButton.MouseClick += new System.EventHandler(this.installButton_Click);
            // 
            // WelcomeMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.contextPanel);
            this.Controls.Add(this.rightPanel);
            this.Controls.Add(this.leftPanel);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "WelcomeMenu";
            this.Size = new System.Drawing.Size(480, 152);
            this.leftPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.leftBox)).EndInit();
            this.rightPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rightBox)).EndInit();
            this.contextPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contentBox)).EndInit();
            this.statusPanel.ResumeLayout(false);
            this.statusPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel leftPanel;
        private System.Windows.Forms.Panel rightPanel;
        private System.Windows.Forms.Panel contextPanel;
        private System.Windows.Forms.PictureBox rightBox;
        private System.Windows.Forms.Panel statusPanel;
        private System.Windows.Forms.Label statusText;
        private System.Windows.Forms.PictureBox leftBox;
        private System.Windows.Forms.PictureBox contentBox;
        private System.Windows.Forms.Label rightText;
        private ExitButton exitButton;
        private HomeButton homeButton;
        private InstallButton installButton;
        private System.Windows.Forms.Label leftText;
        private System.Windows.Forms.Label contentText;
        private System.Windows.Forms.Label verText;
    }
}
