/*
 * Shows installation progress in a user control and runs the installer's job list on a
 * BackgroundWorker. Install takes the ordered (action, (percent, error text)) pairs from
 * Installer.Install. It runs each pair on the worker thread after a one-second pause and then
 * reports the job's percent, which ProgressClass turns into updates of the progress box and the
 * pacmap animation on the UI thread. When the worker finishes, a separate thread tears down the
 * progress and copying animations in two timed steps, shows the Exit label and raises
 * OperationCompleted, whose own handler sets the final status text and, on failure, shows the
 * recorded error. The isCorrect and errorText fields are shared by the worker, the closing thread
 * and that handler.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using First.Properties;
using Action = System.Action;

#endregion

namespace First
{
    /// <summary>
    /// Class InstallMenu, represents a class of user-control
    /// inherited from UserControl User interface class.
    /// Class recieves instances of classes from Installer.cs
    /// which represents and enumerable KeyValuePair instance.
    /// Class also implements method for animating the progress
    /// and also inform end-user of final state of installation -
    /// either success or fail.
    /// </summary>
    public partial class InstallMenu : UserControl
    {
        #region Progress class

        /// <summary>
        /// Clas Progress class to provide progressing status. Handle
        /// cross thread calls.
        /// </summary>
        class ProgressClass
        {
            /// <summary>
            /// The three targets are fixed at construction; every report writes to both animation
            /// helpers and marshals through the parent control.
            /// </summary>
            ProgressBox box;
            PacmapBox pacmap;
            UserControl control;

            public ProgressClass(ProgressBox box, PacmapBox pacmap, UserControl parent)
            {
                this.box = box;
                this.pacmap = pacmap;
                control = parent;
            }

            /// <summary>
            /// Moves both indicators to the given percentage on the thread that owns the control;
            /// the pacmap is set one step ahead of the box, so the first call with 1 sets the box
            /// to 1 and the pacmap to 2.
            /// </summary>
            public void ReportProgress(int percentage)
            {
                Action a = () =>
                    {
                        box.Update(percentage);
                        pacmap.Progress(percentage+1);
                    };
                if (control.InvokeRequired)
                    control.Invoke(a);
                else
                    a();
            }
        }
        #endregion

        #region Events

        #region Event Defintions

        /// <summary>
        /// Raised from the last closing step, after the animations are removed and Exit is shown;
        /// the constructor subscribes InstallMenu_OperationCompleted to it.
        /// </summary>
        public event EventHandler OperationCompleted;
        /// <summary>
        /// Raised when the Exit label is clicked; the label only becomes visible at the end of the
        /// closing sequence.
        /// </summary>
        public event EventHandler Click_Exit;

        #endregion

        #region OnOperationCompleted

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed in between
        /// cannot lead to a call on null.
        /// </summary>
        private void OnOperationCompleted()
        {
            EventHandler handler = OperationCompleted;
            if (handler != null)
                handler(this, new EventArgs());

        }
        #endregion

        #endregion

        #region Attributes

        private ProgressClass progress;
        private Color forecolor = BeginForm.FOREGROUND_COLOR;
        private Color backcolor = BeginForm.BACKGROUND_COLOR;
        /// <summary>
        /// Starts true and only ever turns false: an exception in a job, a progress update or a
        /// closing step sets it, and the completion handler reads it to pick the result text.
        /// </summary>
        private bool isCorrect = true;
        /// <summary>
        /// Holds the error message of the job that threw; it stays empty when every job succeeds.
        /// </summary>
        private string errorText = "";

        /// <summary>
        /// List of string describing the installing process
        /// </summary>
        private IList<string> status = new List<string> { "Preparing for install...",
                                  "Creating folders...",
                                  "Checking registry...",
                                  "Creating registry...",
                                  "Creating application data settings...",
                                  "Installing binaries...",
                                  "Completing installation..."};
        #endregion

        #region Properties

        #region IsCorrect
        /// <summary>
        /// Meaningful only after OperationCompleted; before that it is still true.
        /// </summary>
        public bool IsCorrect { get { return isCorrect; } }
        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallMenu" /> class.
        /// </summary>
        public InstallMenu()
        {
            InitializeComponent();
            // The control starts hidden, and the content panel stays hidden until Install runs.
            this.Visible = false;
            this.ForeColor = forecolor;
            exitText.ForeColor = forecolor;

            statusText.ForeColor = Color.White;

            contentPanel.BackColor = backcolor;
            statusPanel.BackColor = backcolor;

            // Copying animation plugin
            copyingItem.Add(copyingBox);
            // The animation and progress helpers are wired to their host controls before
            // ProgressClass is built around them.
            pacmapItem.Add(pacmapBox);

            // Progress plugin
            progressItem.Add(statusPanel);

            progress = new ProgressClass(progressItem,pacmapItem,this);

            // The first status entry stays on screen until the first job completes.
            statusText.Text = status[0];

            // Subscribed here, so this control's own result display runs ahead of any handler its
            // owner adds later.
            OperationCompleted += InstallMenu_OperationCompleted;
        }

        #region Install
        /// <summary>
        /// Returns as soon as the worker and the copying animation are started; the outcome arrives
        /// later through OperationCompleted and IsCorrect.
        /// </summary>
        public void Install()
        {
            progress.ReportProgress(1);

            contentPanel.Visible = true;
            // The list is built on the calling thread; its actions only run later on the worker
            // thread.
            var jobs = Installer.Install();

            System.ComponentModel.DoWorkEventHandler workHandler = (sender, e) =>
                {
                    // Set before each action runs, so if that action throws, the catch records
                    // that job's message.
                    string lastError = "";
                    try
                    {
                        var worker = sender as System.ComponentModel.BackgroundWorker;

                        if (worker != null)
                        {
                            int index = 0;
                            foreach (var job in jobs)
                            {
                                // The one-second pause before each job paces the animation; the
                                // six install jobs take at least six seconds.
                                Thread.Sleep(1000);

                                // index counts completed jobs and selects the next status text:
                                // after the first job status[1], after the sixth status[6], so
                                // status needs one more entry than there are jobs.
                                index++;
                                var action = job.Key;
                                var percent = job.Value.Key;
                                lastError = job.Value.Value;

                                // If the action throws, the loop stops and later jobs never run,
                                // but DoWork still ends normally, so the closing sequence runs
                                // either way.
                                action();
                                // For Installer.Install these percentages are 15, 35, 40, 45, 95
                                // and 100.
                                worker.ReportProgress(percent);

                                // The lambda captures the index variable; Invoke runs it
                                // synchronously, so it reads this iteration's value.
                                Action nextItem = () =>
                                    {
                                        statusText.Text = status[index];
                                    };
                                if(InvokeRequired)
                                    this.Invoke(nextItem);
                                else
                                    nextItem();
                            }
                        }
                    }
                    catch
                    {
                        this.isCorrect = false;
                        errorText = lastError;
                    }
                };

            // Runs for each worker.ReportProgress and forwards the percentage to ProgressClass,
            // which marshals again if needed.
            System.ComponentModel.ProgressChangedEventHandler progressHandler = (object sender, System.ComponentModel.ProgressChangedEventArgs e) =>
                {
                    try
                    {
                        Action handle = () =>
                            {
                                progress.ReportProgress(e.ProgressPercentage);
                            };
                        if (InvokeRequired)
                            Invoke(handle);
                        else
                            handle();
                    }
                    catch
                    {
                        isCorrect = false;
                    }
                };

            // Runs once when DoWork ends, whether or not a job failed.
            System.ComponentModel.RunWorkerCompletedEventHandler completeHandler = (object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) =>
                {
                    // The closing pauses run on a thread of their own, so the window keeps painting.
                    new Thread(() =>
                    {
                        try
                        {
                            // Two seconds after the last job, the child named progressPanel is
                            // removed from the status panel; First throws if no such child exists,
                            // and the catch then marks the run failed.
                            Thread.Sleep(2000);
                            Action finishingProgress = () =>
                                {
                                    var cont = (Panel)statusPanel.Controls.Find("progressPanel", true).First();
                                    statusPanel.Controls.Remove(cont);
                                    // progressItem becomes null after this; the Enter handler skips
                                    // it from then on.
                                    progressItem.Dispose();
                                    progressItem = null;
                                    // Stops the copying animation one second before its picture
                                    // box is cleared.
                                    copyingItem.EndAnimation();
                                };
                            if (InvokeRequired)
                                Invoke(finishingProgress);
                            else
                                finishingProgress();

                            Thread.Sleep(1000);

                            Action finishingIcons = () =>
                                {
                                    // Clears the Image before removing the child named box, then
                                    // disposes the copying helper and nulls it, so a second
                                    // Install call on this control would reach a null copyingItem.
                                    var cont = (PictureBox)copyingBox.Controls.Find("box", true).First();
                                    cont.Image = null;
                                    copyingBox.Controls.Remove(cont);
                                    copyingItem.Dispose();
                                    copyingItem = null;
                                    exitText.Visible = true;
                                    // Raised inside the Invoke, so the completion handler runs on
                                    // the UI thread.
                                    OnOperationCompleted();
                                };
                            if (InvokeRequired)
                                Invoke(finishingIcons);
                            else
                                finishingIcons();
                        }
                        catch
                        {
                            // A failure in either closing step marks the run failed; errorText
                            // keeps whatever the jobs left in it.
                            isCorrect = false;
                        }
                    }) { IsBackground = true }.Start();
                };


            // A fresh worker is created per call and is not kept in a field.
            var backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            backgroundWorker1.WorkerSupportsCancellation = false;
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.DoWork += workHandler;
            backgroundWorker1.ProgressChanged += progressHandler;
            backgroundWorker1.RunWorkerCompleted += completeHandler;
            backgroundWorker1.RunWorkerAsync();

            // Started after RunWorkerAsync, so the animation runs alongside the first job's pause.
            copyingItem.StartAnimation();
        }
        #endregion

        #region Events

        #region exitText_MouseEnter
        private void exitText_MouseEnter(object sender, EventArgs e)
        {
            // Builds a bold copy of the current font, then disposes the replaced one unless it is
            // the parent's font, which the label may share.
            Font old = exitText.Font;
            exitText.Font = new Font(old, FontStyle.Bold);
            if (old != exitText.Font && old != exitText.Parent.Font) old.Dispose();
            exitText.ForeColor = Color.White;
            this.Cursor = Cursors.Hand;
        }
        #endregion

        #region exitText_MouseLeave
        private void exitText_MouseLeave(object sender, EventArgs e)
        {
            Font old = exitText.Font;
            exitText.Font = new Font(old, FontStyle.Regular);
            if (old != exitText.Font && old != exitText.Parent.Font) old.Dispose();
            // Restores the regular style and the configured foreground colour set in the
            // constructor.
            exitText.ForeColor = forecolor;
            this.Cursor = Cursors.Default;
        }
        #endregion

        #region exitText_Click
        private void exitText_Click(object sender, EventArgs e)
        {
            // A local copy is taken before the null check, as in OnOperationCompleted.
            EventHandler handler = Click_Exit;
            if(handler != null)
                handler(this, new EventArgs());
        }
        #endregion

        #region OperationCompleted
        /// <summary>
        /// Picks Success or Failed from isCorrect; on failure it shows errorText, which is empty
        /// when the failure came from a progress update or a closing step rather than from a job.
        /// </summary>
        void InstallMenu_OperationCompleted(object sender, EventArgs e)
        {
            try
            {
                string done = "";
                if (isCorrect)
                    done = "Success.";
                else
                    done = "Failed!";

                Action a = () =>
                    {
                        statusText.Text = done;
                        if (!isCorrect)
                            MessageBox.Show(this, String.Format("Error: {0}!", errorText), "Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    };
                if (InvokeRequired)
                    Invoke(a);
                else
                    a();
            }
            catch { }
        }
        #endregion

        #region InstallMenu_Enter
        /// <summary>
        /// Resets the progress box to 0 whenever the control is entered, for as long as the
        /// progress helper still exists.
        /// </summary>
        private void InstallMenu_Enter(object sender, EventArgs e)
        {
            if (progressItem != null)
                progressItem.Update(0);
        }
        #endregion

        #endregion
        }
}
