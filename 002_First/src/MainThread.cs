using System;
using System.Linq;

namespace First
{
    using System.Windows.Forms;
    
    public static class MainThreadClass
    {
        public static MainThread mainThread;
        public static BeginForm mainWindow;

        [STAThread]
        static void Main()
        {
            // Administrator role membership of the current identity. Under UAC, a non-elevated
            // token reports false here.
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());

            // This checks to see if the user is an administrator.
            bool isElevated = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);

            // 2nd cmd line argument to prevent elevating when already elevated program is restarting
            bool noElevating = false;
            string[] foundCommands = Environment.GetCommandLineArgs();
            // The marker is accepted only as the single argument. Any other argument list counts
            // as a first, unmarked launch.
            if (foundCommands.Count() == 2 && foundCommands[1] == "-no_elevating")
            {
                noElevating = true;
            }

            // Elevating code. This code will check to see if the process is elevated, and if not, it relaunches it as an administrator
            if (!isElevated && !noElevating)
            {
                // The "runas" verb only takes effect with UseShellExecute. The marker argument
                // stops the relaunched copy from trying to elevate again.
                System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();
                procInfo.UseShellExecute = true;
                procInfo.WorkingDirectory = Environment.CurrentDirectory;

                // The following properties run the new process as administrator
                procInfo.FileName = Application.ExecutablePath;
                procInfo.Verb = "runas";
                procInfo.Arguments = "-no_elevating";

                // Start the new process
                try
                {
                    // If the user declines the elevation prompt, Start throws Win32Exception. That
                    // is swallowed, and the process exits quietly either way.
                    System.Diagnostics.Process.Start(procInfo);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // The user did not allow the application to run as administrator
                }

                // Shut down the current (unelevated) process
                return;
            }

            // The relaunched copy is still not an administrator, so elevation did not take effect.
            // Stop here rather than loop.
            if (!isElevated && noElevating)
            {
                MessageBox.Show("Administrator access required!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else
            {
                StartInstaller();
            }
        }

        /// <summary>
        /// Runs the form by pumping messages by hand instead of Application.Run. It returns the
        /// form's success flag once something sets IsExiting.
        /// </summary>
        public static Boolean StartInstaller()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            MainThread newInstance = new MainThread();
            newInstance.InitializeThread();

            // Busy loop, so it keeps a CPU core busy until exit. Exceptions raised by handlers
            // during DoEvents are shown as Windows Forms shows them, and the loop keeps running.
            while (newInstance.IsExiting == false)
            {
                try
                {
                    Application.DoEvents();
                }
                catch (Exception error)
                {
                    Application.OnThreadException(error);
                }
            }

            // mainWindow is set by InitializeThread, so it is non-null by this point.
            return mainWindow.WasSuccessful;
        }

        public class MainThread
        {
            public bool IsExiting { get; set; }
            public bool NewThread { get; set; }

            public MainThread()
            {
                IsExiting = false;
                NewThread = false;
                // The last constructed instance is published through the static field.
                mainThread = this;
            }

            public void InitializeThread()
            {
                BeginForm form = new BeginForm();
                mainWindow = form;
                form.Show();
            }
        }
    }
}
