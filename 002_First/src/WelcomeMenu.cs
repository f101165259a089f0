/*
 * A user control offering three choices: visit the homepage, run the install action, or exit. Each
 * choice is a picture box handed to a button object, plus a caption label under it. Pointing at
 * either the button or the caption bolds the caption, turns it white and writes a hint in the
 * status bar. Clicks are turned into one of four public events for the hosting form. The
 * constructor that takes an action retitles the middle choice, or for NoAction takes its button
 * out entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace First
{
    using System.Windows.Forms;
    using System.Drawing;

    public partial class WelcomeMenu : UserControl
    {
        /// <summary>
        /// Hint text keyed by caption label; EmpText indexes it directly, so only the three
        /// captions added in the constructor may be emphasised.
        /// </summary>
        private IDictionary<Label, string> statusMsg;
        /// <summary>
        /// Left at the enum's default value when the parameterless constructor is used alone.
        /// </summary>
        private Installer.WhatToDo whattodo;

        private Color forecolor = BeginForm.FOREGROUND_COLOR;
        private Color backcolor = BeginForm.BACKGROUND_COLOR;
        /// <summary>
        /// Used only for a highlighted caption; the normal colour is restored from forecolor.
        /// </summary>
        private Color forecolorWhite = Color.White;

        /// <summary>
        /// Backing value for Ver; the label starts as "ver ..." before any setter call.
        /// </summary>
        private string ver = "...";

        public WelcomeMenu() 
        {
            InitializeComponent();
            
            ForeColor = forecolor;
            statusText.ForeColor = forecolor;
            verText.ForeColor = forecolor;
            leftPanel.BackColor = backcolor;
            rightPanel.BackColor = backcolor;
            contextPanel.BackColor = backcolor;
            statusPanel.BackColor = backcolor;

            homeButton.Add(leftBox);
            installButton.Add(contentBox);
            exitButton.Add(rightBox);

            // Together with the label tags below, this forms a chain label.Tag → PictureBox →
            // PictureBox.Tag → MainButton, which the text hover handlers walk with two casts.
            leftBox.Tag = homeButton;
            contentBox.Tag = installButton;
            rightBox.Tag = exitButton;

            leftText.ForeColor = forecolor;
            contentText.ForeColor = forecolor;
            rightText.ForeColor = forecolor;

            leftText.Tag = leftBox;
            contentText.Tag = contentBox;
            rightText.Tag = rightBox;

            statusMsg = new Dictionary<Label, string>();
            statusMsg[leftText] = "Visit homepage...";
            statusMsg[contentText] = "Install Packet Mapper...";
            statusMsg[rightText] = "Exit installer...";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeMenu"/> class.
        /// </summary>
        /// <param name="whattodo">What to do.</param>
        public WelcomeMenu(Installer.WhatToDo whattodo)
            : this()
        {
            this.whattodo = whattodo;
            // Moving Left back by 10 and widening by 20 keeps the centre fixed: Left 68 and Width
            // 42 become 58 and 82, centre 89 both times.
            if (whattodo == Installer.WhatToDo.Upgrade)
            {
                contentText.Text = "Upgrade";
                int width = 10;
                contentText.Left = contentText.Left - width;
                contentText.Width = contentText.Width + 2 * width;
            }             
            if (whattodo == Installer.WhatToDo.Uninstall)
            {
                contentText.Text = "Uninstall";
                int width = 10;
                contentText.Left = contentText.Left - width;
                contentText.Width = contentText.Width + 2 * width;
            } 
            // Unhooking before disposal means no hover or click can reach installButton
            // afterwards; delegate removal matches on target and method, so new delegates work
            // here.
            if (whattodo == Installer.WhatToDo.NoAction)
            {
                contentText.MouseEnter -= new EventHandler(this.text_MouseEnter);
                contentText.MouseLeave -= new EventHandler(this.text_MouseLeave);
                contentText.Click -= new EventHandler(this.installButton_Click);
                installButton.MouseOff -= new EventHandler(installButton_MouseOff);
                installButton.MouseOn -= new EventHandler(installButton_MouseOn);
                installButton.MouseClick -= new EventHandler(installButton_Click);

                // Expects a child named "button" somewhere under contentBox; First throws if there
                // is none.
                PictureBox pb = (PictureBox)contentBox.Controls.Find("button", true).First();
                contentBox.Image = Properties.Resources.ok_off;
                contentBox.Controls.Remove(pb);
                installButton.Dispose();
                installButton = null;

                // Width 60 widens the caption to fit the longer text: Left 68 becomes 8 and Width
                // 42 becomes 162, still centred at 89.
                contentText.Text = "It is already up to date!";
                int width = 60;
                contentText.Left = contentText.Left - width;
                contentText.Width = contentText.Width + 2 * width;
            }
        }

        private void text_MouseEnter(object sender, EventArgs e)
        {
            EmpText(sender, true);

            Label label = sender as Label;
            if (label != null)
            {
                // Relies on the Tag chain set in the constructor; a label without it would throw
                // an invalid cast or null reference.
                MainButton tag = (MainButton)((PictureBox)label.Tag).Tag;
                tag.Activated = true;
            }  
            
            // Sets the cursor on the whole control, not only the label.
            Cursor = Cursors.Hand;
        }

        private void text_MouseLeave(object sender, EventArgs e)
        {
            EmpText(sender, false);

            Label label = sender as Label;
            if (label != null)
            {
                MainButton tag = (MainButton)((PictureBox)label.Tag).Tag;
                tag.Activated = false;
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Shared emphasis routine for both hover paths, caption and button, so both look the same.
        /// </summary>
        private void EmpText(object sender, bool isOn)
        {
            Label label = sender as Label;
            if (label != null)
            {
                // Keeps the old font so it can be disposed after replacement; the parent's font is
                // skipped because a label without its own font reports its parent's.
                Font font = label.Font;
                if (isOn)
                {
                    label.Font = new Font(font, FontStyle.Bold);
                    label.ForeColor = forecolorWhite;

                    statusText.Text = statusMsg[label];
                    // Install keeps the dictionary text; the other actions override the middle
                    // caption's hint.
                    if(label == contentText && whattodo == Installer.WhatToDo.Uninstall)
                        statusText.Text = "Uninstall Packet Mapper...";
                    if (label == contentText && whattodo == Installer.WhatToDo.Upgrade)
                        statusText.Text = "Upgrade Packet Mapper to newer version...";
                    if(label == contentText && whattodo == Installer.WhatToDo.NoAction)
                        statusText.Text = "Packet Mapper is up to date!";
                }
                else
                {
                    label.Font = new Font(font, FontStyle.Regular);
                    label.ForeColor = forecolor;
                    statusText.Text = "";
                }
                // A new Font is created on every hover; the one built before is disposed.
                if (font != label.Font && font != label.Parent.Font) font.Dispose();
            }
        }

        /// <summary>
        /// Button hover is routed to the matching caption so the caption reacts as if hovered
        /// itself.
        /// </summary>
        private void exitButton_MouseOn(object sender, EventArgs e)
        {
            EmpText(rightText, true);
        }

        private void exitButton_MouseOff(object sender, EventArgs e)
        {
            EmpText(rightText, false);
        }

        private void installButton_MouseOn(object sender, EventArgs e)
        {
            EmpText(contentText, true);
        }

        private void installButton_MouseOff(object sender, EventArgs e)
        {
            EmpText(contentText, false);
        }

        private void homeButton_MouseOff(object sender, EventArgs e)
        {
            EmpText(leftText, false);
        }

        private void homeButton_MouseOn(object sender, EventArgs e)
        {
            EmpText(leftText, true);
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            ActionHome();
        }

        private void installButton_Click(object sender, EventArgs e)
        {
            // Upgrade shares the install path; NoAction or any other value raises no event.
            if (whattodo == Installer.WhatToDo.Install || whattodo == Installer.WhatToDo.Upgrade)
                ActionInstall();
            else if (whattodo == Installer.WhatToDo.Uninstall)
                ActionUninstall();
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            ActionExit();
        }

        /// <summary>
        /// Raised with this control as sender and empty arguments; nothing happens if no handler is
        /// attached.
        /// </summary>
        public event EventHandler Click_Home;
        public event EventHandler Click_Uninstall;
        public event EventHandler Click_Install;
        public event EventHandler Click_Exit;

        private void ActionHome()
        {
            // Copying to a local first means a handler removed after the null check is not left as
            // a null call.
            EventHandler handler = Click_Home;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void ActionInstall()
        {
            EventHandler handler = Click_Install;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void ActionUninstall()
        {
            EventHandler handler = Click_Uninstall;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void ActionExit()
        {
            EventHandler handler = Click_Exit;
            if (handler != null)
                handler(this, new EventArgs());
        }

        public String Ver
        {
            get
            {
                return ver;
            }
            set
            {
                ver = value;
                // For example, setting "1.2" shows "ver 1.2"; the getter returns the raw value
                // without the prefix.
                verText.Text = string.Format("ver {0}", ver);
            }
        }
    }
}
