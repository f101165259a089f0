using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using First;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// Runs the installer wizard as its Main does (MainThreadClass.StartInstaller) under Xvfb, against a registry,
    /// an application-data folder and a URL opener of the tests' own, and plays a script of steps on it.
    /// </summary>
    public static class Wizard
    {
        public static readonly string RegistryPath = Run.TempDir();
        public static readonly string OpenedUrls = Path.Combine(Run.TempDir(), "opened-urls");

        static Wizard()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs"));
            // Mono reads these when it first needs them, so they are set before any registry access.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Run.TempDir());
            Environment.SetEnvironmentVariable("URL_OPENER_LOG", OpenedUrls);
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Process.Start("sh", Path.Combine(stubs, "seed-registry")).WaitForExit();
        }

        public static RegistryKey Software
        {
            get { return Registry.LocalMachine.OpenSubKey("Software", true); }
        }

        public static RegistryKey UninstallEntry
        {
            get { return Software.OpenSubKey(@"Microsoft\Windows\CurrentVersion\Uninstall\{" + Installer.GUID.ToUpper() + "}"); }
        }

        /// <summary>The install of an earlier or later version, or none, as the registry tells it.</summary>
        public static void Registered(byte[] version, string path)
        {
            if (Software.OpenSubKey("Pacmap") != null) Software.DeleteSubKeyTree("Pacmap");
            if (UninstallEntry != null) Software.DeleteSubKeyTree(@"Microsoft\Windows\CurrentVersion\Uninstall\{" + Installer.GUID.ToUpper() + "}");
            Installer.DESTINATION = "";
            if (version == null) return;
            RegistryKey key = Software.CreateSubKey("Pacmap");
            key.SetValue("version", version, RegistryValueKind.Binary);
            key.SetValue("name", "Packet Mapper");
            key.SetValue("path", path);
        }

        /// <summary>Runs the wizard; each step is tried on a timer until it reports done. Dialogs that open are recorded and closed.</summary>
        public static bool Play(IList<string> dialogs, params Func<BeginForm, bool>[] steps)
        {
            int next = 0;
            // A step that opens a dialog waits in it, so another timer closes the dialogs.
            var closer = new Timer { Interval = 50 };
            closer.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => !(form is BeginForm)).ToList())
                {
                    dialogs.Add(string.Join("|", new[] { dialog.Text }.Concat(dialog.GetType()
                        .GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Where(field => field.FieldType == typeof(string)).Select(field => (string)field.GetValue(dialog)))));
                    dialog.Close();
                }
            };
            var player = new Timer { Interval = 50 };
            DateTime deadline = DateTime.Now.AddMinutes(1);
            player.Tick += (sender, e) =>
            {
                BeginForm window = MainThreadClass.mainWindow;
                if (window != null && next < steps.Length && steps[next](window)) next++;
                if (DateTime.Now > deadline) MainThreadClass.mainThread.IsExiting = true;
            };
            MainThreadClass.mainWindow = null;
            closer.Start();
            player.Start();
            try
            {
                bool result = MainThreadClass.StartInstaller();
                if (next < steps.Length) throw new TimeoutException("The wizard stopped before step " + (next + 1));
                return result;
            }
            finally
            {
                closer.Dispose();
                player.Dispose();
            }
        }

        public static Control Find(BeginForm window, string name)
        {
            return window.Controls.Find(name, true).FirstOrDefault();
        }

        /// <summary>A step: clicks the named control once it is there and visible.</summary>
        public static Func<BeginForm, bool> Click(string name)
        {
            return window => Raise(window, name, "OnClick");
        }

        /// <summary>Raises an event such as OnClick or OnEnter on the named control once it is there and visible.</summary>
        public static bool Raise(BeginForm window, string name, string raiser)
        {
            Control control = Find(window, name);
            if (control == null || !control.Visible) return false;
            typeof(Control).GetMethod(raiser, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            return true;
        }

        /// <summary>A step: waits until the named control shows the text.</summary>
        public static Func<BeginForm, bool> Shows(string name, string text)
        {
            return window =>
            {
                Control control = Find(window, name);
                return control != null && control.Text == text;
            };
        }
    }
}
