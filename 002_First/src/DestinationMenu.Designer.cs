namespace First
{
    partial class DestinationMenu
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
            this.contentPanel = new System.Windows.Forms.Panel();
            this.destinationLabel = new System.Windows.Forms.Label();
            this.destinationText = new System.Windows.Forms.TextBox();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Label();
            this.confirmButton = new System.Windows.Forms.Label();
            this.contentPanel.SuspendLayout();
            this.statusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.BackColor = System.Drawing.Color.Black;
            this.contentPanel.Controls.Add(this.destinationLabel);
            this.contentPanel.Controls.Add(this.destinationText);
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Margin = new System.Windows.Forms.Padding(6);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(480, 123);
            this.contentPanel.TabIndex = 0;
            // 
            // destinationLabel
            // 
            this.destinationLabel.AutoSize = true;
            this.destinationLabel.ForeColor = System.Drawing.Color.White;
            this.destinationLabel.Location = new System.Drawing.Point(17, 70);
            this.destinationLabel.Name = "destinationLabel";
            this.destinationLabel.Size = new System.Drawing.Size(87, 13);
            this.destinationLabel.TabIndex = 1;
            this.destinationLabel.Text = "Destination path:";
            // 
            // destinationText
            // 
            this.destinationText.BackColor = System.Drawing.Color.Black;
            this.destinationText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.destinationText.ForeColor = System.Drawing.Color.White;
            this.destinationText.Location = new System.Drawing.Point(20, 89);
            this.destinationText.Margin = new System.Windows.Forms.Padding(20, 6, 20, 20);
            this.destinationText.Name = "destinationText";
            this.destinationText.ReadOnly = true;
            this.destinationText.Size = new System.Drawing.Size(440, 20);
            this.destinationText.TabIndex = 0;
            this.destinationText.Click += new System.EventHandler(this.destinationText_Click);
            // 
            // statusPanel
            // 
            this.statusPanel.BackColor = System.Drawing.Color.Black;
            this.statusPanel.Controls.Add(this.cancelButton);
            this.statusPanel.Controls.Add(this.confirmButton);
            this.statusPanel.Location = new System.Drawing.Point(0, 129);
            this.statusPanel.Margin = new System.Windows.Forms.Padding(0);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(480, 23);
            this.statusPanel.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = System.Drawing.Color.White;
            this.cancelButton.Location = new System.Drawing.Point(405, 6);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(70, 15);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.cancelButton.MouseEnter += new System.EventHandler(this.text_MouseEnter);
            this.cancelButton.MouseLeave += new System.EventHandler(this.text_MouseLeave);
            // 
            // confirmButton
            // 
            this.confirmButton.ForeColor = System.Drawing.Color.White;
            this.confirmButton.Location = new System.Drawing.Point(4, 6);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.Size = new System.Drawing.Size(70, 15);
            this.confirmButton.TabIndex = 0;
            this.confirmButton.Text = "Confirm";
            this.confirmButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.confirmButton.Click += new System.EventHandler(this.confirmButton_Click);
            this.confirmButton.MouseEnter += new System.EventHandler(this.text_MouseEnter);
            this.confirmButton.MouseLeave += new System.EventHandler(this.text_MouseLeave);
            // 
            // DestinationMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.contentPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DestinationMenu";
            this.Size = new System.Drawing.Size(480, 152);
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.statusPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel contentPanel;
        private System.Windows.Forms.Panel statusPanel;
        private System.Windows.Forms.TextBox destinationText;
        private System.Windows.Forms.Label confirmButton;
        private System.Windows.Forms.Label cancelButton;
        private System.Windows.Forms.Label destinationLabel;
    }
}
