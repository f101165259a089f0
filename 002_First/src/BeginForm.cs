/*
 * Runs the installer's single window as a flow of pages. The constructor asks Installer which
 * action applies, adds a welcome page to the form and connects its events to handlers. Those
 * handlers swap in a destination page, an install page or an uninstall page. Every page is placed
 * in the same 480x152 slot at y 58 under the title panel. Pages are found again by their Name
 * through Controls.Find, so each Name must match the string the handlers search for. The install
 * and uninstall pages report back through two events. OperationCompleted restores the cursor.
 * Click_Exit copies the page's IsCorrect into WasSuccessful before the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using System.Diagnostics;

namespace First
{
    /* ************************************** */
    public partial class BeginForm : Form
    {
        /*------------------- private members ---------------------------*/
        private Installer.WhatToDo whattodo;
        /// <summary>
        /// Starts false and is assigned only in mainPanel_Click_Exit, from whichever install or
        /// uninstall page is found. Exiting straight from the welcome page leaves it false.
        /// </summary>
        private Boolean wasSuccessful;

        /* ------------------ public constants and members -------------------*/
        public static readonly Color FOREGROUND_COLOR = System.Drawing.Color.FromArgb(43, 102, 202);
        /// <summary>
        /// BACKGROUND_COLOR serves both as panel background and as page ForeColor. DestinationMenu
        /// reads both colours in its field initializers.
        /// </summary>
        public static readonly Color BACKGROUND_COLOR = System.Drawing.Color.FromArgb(26, 63, 125);

        public static int TIME = 2;

        /* ------------ getters and setters ---------------------------- */
        public Installer.WhatToDo InstallerAction{
            // Returns the action after the constructor's adjustments. For example, Uninstall
            // becomes Install when the old install path cannot be found.
            get { return whattodo; }
        }
        /* ------------ getters and setters ---------------------------- */
        public Boolean WasSuccessful
        {
            get { return wasSuccessful; }
        }
        /* ------------ constructor ---------------------------- */
        public BeginForm()
        {

            // inits
            InitializeComponent();

            // Replaces the black set in the designer with the shared theme colour.
            titlePanel.BackColor = BACKGROUND_COLOR;

            // set action
            whattodo = Installer.IfInstalledBefore();

            // Uninstalling needs the previous install location. If GetPath finds it,
            // Installer.DESTINATION is set to it. If not, the user is warned and the flow falls
            // back to a fresh install, so the welcome page is built for Install.
            if (whattodo == Installer.WhatToDo.Uninstall)
            {
                String path;
                bool found = Installer.GetPath(out path);
                if (found)
                {
                    Installer.DESTINATION = path;
                }
                else
                {
                    MessageBox.Show(this, "It seems your previous installation is broken!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    whattodo = Installer.WhatToDo.Install;
                }
            }
            // creating main page
            WelcomeMenu mainPage = new WelcomeMenu(whattodo);
            // This Name is the key that the install, cancel, confirm and uninstall handlers pass
            // to Controls.Find. Changing it breaks all of them.
            mainPage.Name = "welcomeMenu";

            Controls.Add(mainPage);
            // Every page uses this same size and location, so a new page covers the old one in
            // place.
            mainPage.Size = new Size(480, 152);
            mainPage.Location = new Point(0, 58);
            // Magenta has the same ARGB value as the form's Fuchsia TransparencyKey. Areas painted
            // in this colour are therefore shown as see-through.
            mainPage.BackColor = Color.Magenta;
            mainPage.ForeColor = BACKGROUND_COLOR;
            mainPage.Visible = false;
            // The en-US culture keeps the version text's format independent of the user's regional
            // settings.
            mainPage.Ver = Installer.VERSION.ToString(new System.Globalization.CultureInfo("en-US"));

            // register main page event handlers
            mainPage.Click_Home += new EventHandler(mainPanel_Click_Home);

            // In upgrade mode the install button skips the destination page and goes straight to
            // destinationMenu_Confirm. That handler copes with the missing destination page, so
            // Installer.DESTINATION keeps whatever value it already had.
            if (whattodo != Installer.WhatToDo.Upgrade)
            {
                mainPage.Click_Install += new EventHandler(mainPanel_Click_Install);
            }
            else // upgrade
            {
                mainPage.Click_Install += new EventHandler(destinationMenu_Confirm);
            }
            mainPage.Click_Uninstall += new EventHandler(mainPanel_Click_Uninstall);
            mainPage.Click_Exit += new EventHandler(mainPanel_Click_Exit);

            mainPage.Show();

            mainPage.Visible = true;

            // Even with nothing to do, the welcome page is still built and shown; the user only
            // gets this warning.
            if (whattodo == Installer.WhatToDo.NoAction)
            {
                MessageBox.Show(this, "Higher version is already installed! \r\n       There is nothing to do!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /* ----------------------------------------------- */
        private void BeginForm_Shown(object sender, EventArgs e)
        {
            // The designer sets Opacity to 0, so the form stays invisible while the constructor
            // builds pages and shows its warnings. It appears at 0.9, slightly translucent, once
            // first shown.
            Opacity = 0.9;
            this.Update();
        }
        /* ----------------------------------------------- */
        private void mainPanel_Click_Exit(object sender, EventArgs e)
        {
            // Controls.Find(...).First() throws when no control has the name. The empty catches
            // turn that into a null page. If both pages were found, the uninstall result would win
            // because it is assigned last.
            InstallMenu installMenu=null;
            UninstallMenu uninstallMenu=null;
            try
            {
                installMenu = (InstallMenu)Controls.Find("installMenu", true).First();
            } 
            catch
            { }

            try
            {
                uninstallMenu = (UninstallMenu)Controls.Find("uninstallMenu", true).First();
            }
            catch
            { }
            if (installMenu != null)
            {
                wasSuccessful = installMenu.IsCorrect;
            }

            if (uninstallMenu != null)
            {
                wasSuccessful = uninstallMenu.IsCorrect;
            }
            MainThreadClass.mainThread.IsExiting = true;
            Close();
        }
        /* ----------------------------------------------- */
        private void mainPanel_Click_Home(object sender, EventArgs e)
        {
            string homepage = "http://www.homepage.example";
            // Mono on Unix does not hand a URL to the desktop's opener, so the opener is started by name there.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", homepage);
            else
                Process.Start(homepage);
        }
        /* ----------------------------------------------- */
        private void mainPanel_Click_Install(object sender, EventArgs e)
        {
            // creating destinationMenu page
            DestinationMenu destinationPage = new DestinationMenu();
            // The install route adds the destination page and only hides the welcome page. It is
            // not removed, so Cancel can bring it back.
            destinationPage.Name = "destinationMenu";

            Controls.Add(destinationPage);
            destinationPage.Size = new Size(480, 152);
            destinationPage.Location = new Point(0, 58);
            destinationPage.BackColor = Color.Magenta;
            destinationPage.ForeColor = BACKGROUND_COLOR;
            destinationPage.Visible = false;
            
            // register destinationpage event handler
            destinationPage.Click_Ok += new EventHandler(destinationMenu_Confirm);
            destinationPage.Click_Cancel += new EventHandler(destinationMenu_Cancel);

            destinationPage.Show();

            destinationPage.Visible = true;

            // hide main page
            WelcomeMenu oldpage = (WelcomeMenu)Controls.Find("welcomeMenu", true).First();
            oldpage.Visible = false;
        }
        /* ----------------------------------------------- */
        private void mainPanel_Click_Uninstall(object sender, EventArgs e)
        {
            // creating uninstall page
            UninstallMenu uninstallPage = new UninstallMenu();
            // The uninstall route has no way back. The welcome page is removed and disposed before
            // uninstalling starts.
            uninstallPage.Name = "uninstallMenu";

            Controls.Add(uninstallPage);
            uninstallPage.Size = new Size(480, 152);
            uninstallPage.Location = new Point(0, 58);
            uninstallPage.BackColor = Color.Magenta;
            uninstallPage.ForeColor = BACKGROUND_COLOR;
            uninstallPage.Visible = false;
            
            // register uninstallpage event handler
            uninstallPage.OperationCompleted += new EventHandler(installMenu_OperationCompleted);
            // Shares the form's exit handler, so WasSuccessful comes from this page's IsCorrect.
            uninstallPage.Click_Exit += new EventHandler(mainPanel_Click_Exit);
            
            // remove main page
            WelcomeMenu oldpage = (WelcomeMenu)Controls.Find("welcomeMenu", true).First();
            Controls.Remove(oldpage);
            oldpage.Visible = false;
            oldpage.Dispose();
            oldpage = null;

            uninstallPage.Show();

            uninstallPage.Visible = true;

            // The wait cursor stays until the page raises OperationCompleted.
            Cursor = Cursors.WaitCursor;

            uninstallPage.Uninstall();
        }
        /* ----------------------------------------------- */
        private void destinationMenu_Cancel(object sender, EventArgs e)
        {
            // remove destination page
            DestinationMenu oldpage = (DestinationMenu)Controls.Find("destinationMenu", true).First();
            // The destination page is disposed because a new one is created on each install click.
            Controls.Remove(oldpage);
            oldpage.Visible = false;
            oldpage.Dispose();
            oldpage = null;

            // back to main page
            WelcomeMenu mainpage = (WelcomeMenu)Controls.Find("welcomeMenu", true).First();
            // mainPanel_Click_Install only hid this page, so making it visible returns to it.
            mainpage.Visible = true;
        }
        /* ----------------------------------------------- */
        private void destinationMenu_Confirm(object sender,EventArgs e)
        {
            // creating install page
            InstallMenu installPage = new InstallMenu();
            installPage.Name = "installMenu";

            Controls.Add(installPage);
            installPage.Size = new Size(480, 152);
            installPage.Location = new Point(0, 58);
            installPage.BackColor = Color.Magenta;
            installPage.ForeColor = BACKGROUND_COLOR;
            installPage.Visible = false;

            // register installpage event handler
            installPage.Click_Exit += new EventHandler(mainPanel_Click_Exit);
            installPage.OperationCompleted += new EventHandler(installMenu_OperationCompleted);

            // The install page is shown but left invisible until the old pages are gone.
            installPage.Show();

            // remove destination page
            DestinationMenu destination;
            // On the upgrade route no destination page exists, so First throws. The catch then
            // skips both reading its Path and removing it.
            try
            {
                destination = (DestinationMenu)Controls.Find("destinationMenu", true).First();
                // The chosen path must be read before the page is disposed.
                Installer.DESTINATION = destination.Path;
                Controls.Remove(destination);
                destination.Visible = false;
                destination.Dispose();
                destination = null;
            }
            catch { }

            // remove main page
            WelcomeMenu oldpage = (WelcomeMenu)Controls.Find("welcomeMenu", true).First();
            Controls.Remove(oldpage);
            oldpage.Visible = false;
            oldpage.Dispose();
            oldpage = null;

            Cursor = Cursors.WaitCursor;

            installPage.Visible = true;

            // Starts installing only after the page is visible and the wait cursor is set.
            installPage.Install();
        }
        /* ----------------------------------------------- */
        private void installMenu_OperationCompleted(object sender, EventArgs e)
        {
            // Shared by the install and uninstall pages to undo the wait cursor that their start
            // handlers set.
            Cursor = Cursors.Default;
        }
    }
    /* ************************************** */
}
