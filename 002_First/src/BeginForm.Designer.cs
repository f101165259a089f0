namespace First
{
    partial class BeginForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeginForm));
            this.titlePanel = new System.Windows.Forms.Panel();
            this.branotoBox = new System.Windows.Forms.PictureBox();
            this.title = new System.Windows.Forms.Panel();
            this.titlePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.branotoBox)).BeginInit();
            this.SuspendLayout();
            // 
            // titlePanel
            // 
            resources.ApplyResources(this.titlePanel, "titlePanel");
            this.titlePanel.BackColor = System.Drawing.Color.Black;
            this.titlePanel.Controls.Add(this.branotoBox);
            this.titlePanel.Controls.Add(this.title);
            this.titlePanel.Name = "titlePanel";
            // 
            // branotoBox
            // 
            this.branotoBox.BackColor = System.Drawing.Color.Transparent;
            this.branotoBox.BackgroundImage = global::First.Properties.Resources.branoto;
            resources.ApplyResources(this.branotoBox, "branotoBox");
            this.branotoBox.Name = "branotoBox";
            this.branotoBox.TabStop = false;
            // 
            // title
            // 
            this.title.BackgroundImage = global::First.Properties.Resources.title;
            resources.ApplyResources(this.title, "title");
            this.title.Name = "title";
            // 
            // BeginForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Fuchsia;
            this.ControlBox = false;
            this.Controls.Add(this.titlePanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "BeginForm";
            this.Opacity = 0D;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Fuchsia;
            this.Shown += new System.EventHandler(this.BeginForm_Shown);
            this.titlePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.branotoBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel title;
        private System.Windows.Forms.Panel titlePanel;
        private System.Windows.Forms.PictureBox branotoBox;
    }
}
