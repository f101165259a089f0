/*
 * Runs the uninstall jobs from Installer.Uninstall on a BackgroundWorker while showing a progress
 * bar, a frame animation and a status line. Each job pairs a delegate with a percentage and a
 * message kept as error text. After a job runs, the worker reports its percentage: ProgressClass
 * sends the value to the bar and its inverse to the animation, and the status label moves to the
 * next text. When the worker finishes, a separate thread removes the bar, shows the Exit label and
 * raises OperationCompleted, whose own handler shows Success or Failed and, on failure, an error
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

namespace First
{
    public class UninstallMenu : UserControl
    {
        /// <summary>
        /// Passes one percentage to both indicators on the thread that owns the parent control.
        /// </summary>
        private class ProgressClass
        {
            ProgressBox box;
            PacmapBox pacmap;
            UserControl control;
            public ProgressClass(ProgressBox box, PacmapBox pacmap, UserControl parent)
            {
                this.box = box;
                this.pacmap = pacmap;
                control = parent;
            }
            public void ReportProgress(int percentage)
            {
                var invoke = new Action(() => {
                    box.Update(percentage);
                    // The frame box runs in non-standard mode, so it only moves to lower values.
                    // Percentage 1 maps to 100 and 40 maps to 61, so the frames walk downward from
                    // 101 as progress rises.
                    pacmap.Progress(100 - percentage + 1);
                });
                if (control.InvokeRequired)
                    control.Invoke(invoke);
                else
                    invoke();
            }
        }
        private ProgressClass progress;
        public event EventHandler OperationCompleted;
        /// <summary>
        /// Index 0 is shown at construction, and index n after the nth job, so seven texts cover
        /// six jobs. A seventh job would ask for index 7, and that exception comes back through
        /// Invoke to the catch and marks the run failed.
        /// </summary>
        IList<string> status = new List<string>() { "Preparing for uninstall...", 
                                                    "Deleting binaries...", 
                                                    "Deleting application data settings...", 
                                                    "Checking registry...", 
                                                    "Deleting registry...", 
                                                    "Deleting installation folders...",
                                                    "Completing uninstallation..." };
        private Color forecolor = BeginForm.FOREGROUND_COLOR;
        private Color backcolor = BeginForm.BACKGROUND_COLOR;
        public bool IsCorrect
        {
            get { return this.isCorrect; }
        }
        /// <summary>
        /// Cleared by an exception in the worker, in progress reporting or in the closing thread;
        /// the completion handler reads it to choose the final text.
        /// </summary>
        private bool isCorrect = true;
        private string errorText = "";
        public event EventHandler Click_Exit;
        private Panel contentPanel;
        private IContainer components;
        private Panel statusPanel;
        private Label statusText;
        private ProgressBox progressItem;
        private PacmapBox pacmapItem;
        private Label exitText;
        private PictureBox pacmapBox;
        public UninstallMenu()
        {
            InitializeComponent();
            this.ForeColor = forecolor;
            this.statusText.ForeColor = Color.White;
            this.exitText.ForeColor = forecolor;
            this.contentPanel.BackColor = this.backcolor;
            this.statusPanel.BackColor = this.backcolor;
            // The animation's PictureBox goes inside the 32 by 32 pacmapBox, and the bar's panel
            // goes into statusPanel.
            this.pacmapItem.Add(this.pacmapBox);
            this.progressItem.Add(this.statusPanel);
            this.progress = new ProgressClass(this.progressItem, this.pacmapItem, this);
            this.statusText.Text = this.status[0];
            // Subscribed in the constructor, so this handler runs before any handler added by
            // outside code.
            OperationCompleted += new EventHandler(UninstallMenu_OperationCompleted);
        }
        public void Uninstall()
        {
            this.progress.ReportProgress(1);
            this.contentPanel.Visible = true;
            var jobs = Installer.Uninstall();
            DoWorkEventHandler work = delegate(object sender, DoWorkEventArgs e)
            {
                string error = "";
                try
                {
                    BackgroundWorker worker = sender as BackgroundWorker;
                    if (worker != null)
                    {
                        int index = 0;
                        foreach (var job in jobs)
                        {
                            index++;
                            // Each job waits one second before it runs, so every step takes at
                            // least a second.
                            Thread.Sleep(1000);
                            var action = job.Key;
                            int percent = job.Value.Key;
                            // error is set before the action runs, so if the action throws, the
                            // catch records this job's message.
                            error = job.Value.Value;
                            action();
                            worker.ReportProgress(percent);
                            Action a = delegate
                            {
                                // Invoke waits for the delegate, so it reads this iteration's
                                // index: after the first job, index 1 shows the second text.
                                this.statusText.Text = this.status[index];
                            };
                            if (this.InvokeRequired)
                                this.Invoke(a);
                            else
                                a();
                        }
                    }
                }
                catch
                {
                    // A failure skips the remaining jobs. The exception never leaves DoWork, so
                    // the completed handler still runs.
                    this.isCorrect = false;
                    this.errorText = error;
                }
            };
            ProgressChangedEventHandler prog = delegate(object sender, ProgressChangedEventArgs e)
            {
                try
                {
                    Action a = delegate
                    {
                        progress.ReportProgress(e.ProgressPercentage);
                    };
                    
                    if (this.InvokeRequired)
                        this.Invoke(a);
                    else
                        a();
                }
                catch
                {
                    isCorrect = false;
                }
            };
            RunWorkerCompletedEventHandler end = delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // The closing pauses run on a thread of their own, so the window keeps painting.
                new Thread(() =>
                {
                    try
                    {
                        // The finished bar stays for two seconds, then its panel is found by the
                        // name ProgressBox gives it and removed. This thread is a background
                        // thread, so it does not keep the process alive.
                        Thread.Sleep(2000);
                        Action delete = delegate
                            {
                                // First throws when no control has this name; the catch then marks
                                // the run failed and OperationCompleted is not raised.
                                Panel tmpPanel = (Panel)this.statusPanel.Controls.Find("progressPanel", true).First();
                                this.statusPanel.Controls.Remove(tmpPanel);
                                this.progressItem.Dispose();
                                this.progressItem = null;
                            };
                        if (this.InvokeRequired)
                            this.Invoke(delete);
                        else
                            delete();
                        Thread.Sleep(1000);
                        Action completed = delegate
                        {
                            exitText.Visible = true;
                            OnOperationCompleted();
                        };

                        if (this.InvokeRequired)
                            this.Invoke(completed);
                        else
                            completed();
                    }
                    catch
                    {
                        this.isCorrect = false;
                    }
                }) { IsBackground = true }.Start();
            };
            var back = new BackgroundWorker();
            back.WorkerSupportsCancellation = false;
            // Without this setting, ReportProgress in DoWork throws InvalidOperationException.
            back.WorkerReportsProgress = true;
            back.DoWork += work;
            back.ProgressChanged += prog;
            back.RunWorkerCompleted += end;
            back.RunWorkerAsync();
        }
        private void OnOperationCompleted()
        {
            if (OperationCompleted != null)
                OperationCompleted(this, new EventArgs());
        }
        /// <summary>
        /// Runs on the UI thread when raised from the closing thread through Invoke; the
        /// InvokeRequired check covers a raise from any other thread.
        /// </summary>
        private void UninstallMenu_OperationCompleted(object sender, EventArgs e)
        {
            try
            {
                string done = "";
                if (isCorrect)
                    done = "Success.";
                else
                    done = "Failed!";
                Action route = delegate()
                {
                    this.statusText.Text = done;
                    if (!isCorrect)
                        MessageBox.Show(this, string.Format("Error: {0}!", errorText),
                            "Uninstallation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                };
                if (this.InvokeRequired)
                    this.Invoke(route);
                else
                    route();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Each hover builds a new Font and disposes the one it built before.
        /// </summary>
        private void exitText_MouseEnter(object sender, EventArgs e)
        {
            var font = this.exitText.Font;
            this.exitText.Font = new Font(font, FontStyle.Bold);
            // A label with no font of its own returns its parent's font, so the old font is
            // disposed only when it is neither the new font nor the parent's.
            if (font != this.exitText.Font && font != this.exitText.Parent.Font) font.Dispose();
            this.exitText.ForeColor = Color.White;
            this.Cursor = Cursors.Hand;
        }
        private void exitText_MouseLeave(object sender, EventArgs e)
        {
            var font = this.exitText.Font;
            this.exitText.Font = new Font(font, FontStyle.Regular);
            if (font != this.exitText.Font && font != this.exitText.Parent.Font) font.Dispose();
            this.exitText.ForeColor = forecolor;
            this.Cursor = Cursors.Default;
        }
        private void exitText_Click(object sender, EventArgs e)
        {
            // Copying the event to a local first means a handler removed between the null test and
            // the call cannot cause a null reference.
            var func = this.Click_Exit;
            if (func != null)
                func(this, new EventArgs());
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// The ProgressBox and PacmapBox are created with components, so Dispose releases them.
        /// Setting pacmapItem.IsStandard to false puts its start frame at 101.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.statusText = new System.Windows.Forms.Label();
            this.pacmapBox = new System.Windows.Forms.PictureBox();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.exitText = new System.Windows.Forms.Label();
            this.progressItem = new First.ProgressBox(this.components);
            this.pacmapItem = new First.PacmapBox(this.components);
            this.contentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pacmapBox)).BeginInit();
            this.statusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // contentPanel
            // 
            this.contentPanel.BackColor = System.Drawing.Color.Black;
            this.contentPanel.Controls.Add(this.statusText);
            this.contentPanel.Controls.Add(this.pacmapBox);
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
            this.statusText.Location = new System.Drawing.Point(4, 81);
            this.statusText.Name = "statusText";
            this.statusText.Size = new System.Drawing.Size(473, 15);
            this.statusText.TabIndex = 1;
            this.statusText.Text = "...";
            this.statusText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pacmapBox
            // 
            this.pacmapBox.Location = new System.Drawing.Point(224, 46);
            this.pacmapBox.Name = "pacmapBox";
            this.pacmapBox.Size = new System.Drawing.Size(32, 32);
            this.pacmapBox.TabIndex = 0;
            this.pacmapBox.TabStop = false;
            // 
            // statusPanel
            // 
            this.statusPanel.BackColor = System.Drawing.Color.Black;
            this.statusPanel.Controls.Add(this.exitText);
            this.statusPanel.Location = new System.Drawing.Point(0, 121);
            this.statusPanel.Margin = new System.Windows.Forms.Padding(0);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(483, 31);
            this.statusPanel.TabIndex = 1;
            // 
            // exitText
            // 
            this.exitText.ForeColor = System.Drawing.Color.White;
            this.exitText.Location = new System.Drawing.Point(413, 9);
            this.exitText.Name = "exitText";
            this.exitText.Size = new System.Drawing.Size(61, 15);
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
            this.pacmapItem.IsStandard = false;
            // 
            // UninstallMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.contentPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UninstallMenu";
            this.Size = new System.Drawing.Size(480, 152);
            this.contentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pacmapBox)).EndInit();
            this.statusPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
