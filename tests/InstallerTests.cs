using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using First;
using Xunit;

namespace Tests
{
    /// <summary>The installer's jobs, through BeginForm and its pages as MainThreadClass joins them.</summary>
    public class InstallerTests
    {
        private static readonly byte[] SameVersion = { 1, 4 };

        private static string PacMapBuilt
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacMap.exe"); }
        }

        [Fact]
        public void Start_NamesTheActionTheRegistryCallsFor()
        {
            var cases = new[]
            {
                Tuple.Create((byte[])null, "Install"), Tuple.Create(new byte[] { 1, 3 }, "Upgrade"),
                Tuple.Create(SameVersion, "Uninstall"), Tuple.Create(new byte[] { 2, 0 }, "It is already up to date!")
            };
            foreach (var registered in cases)
            {
                Wizard.Registered(registered.Item1, Run.TempDir());
                var dialogs = new List<string>();
                string middle = null;
                Func<BeginForm, bool> readMiddle = window => { middle = Wizard.Find(window, "contentText").Text; return true; };
                if (registered.Item1 != null && registered.Item1[0] == 2)
                    Wizard.Play(dialogs, readMiddle, Wizard.Click("contentText"), Wizard.Click("rightText"));
                else
                    Wizard.Play(dialogs, readMiddle, Wizard.Click("rightText"));
                Assert.Equal(registered.Item2, middle);
                Assert.Equal(registered.Item1 != null && registered.Item1[0] == 2, dialogs.Any(text => text.Contains("Higher version is already installed!")));
            }
        }

        [Fact]
        public void Install_IntoAChosenFolder()
        {
            Wizard.Registered(null, null);
            string folder = Path.Combine(Run.TempDir(), "Packet Mapper");
            var dialogs = new List<string>();
            bool entered = true;
            bool result = Wizard.Play(dialogs,
                Wizard.Click("contentText"),
                Wizard.Click("destinationText"),
                Wizard.Click("cancelButton"),
                Wizard.Click("contentText"),
                window => { ((DestinationMenu)Wizard.Find(window, "destinationMenu")).Path = folder; return true; },
                Wizard.Click("confirmButton"),
                Wizard.Shows("statusText", "Success."),
                window =>
                {
                    try { return Wizard.Raise(window, "installMenu", "OnEnter"); }
                    catch (System.Reflection.TargetInvocationException) { entered = false; return true; }
                },
                Wizard.Click("exitText"));

            Assert.True(result);
            Assert.True(entered);
            Assert.Single(dialogs);
            Assert.Equal(File.ReadAllBytes(PacMapBuilt), File.ReadAllBytes(Path.Combine(folder, "PacMap.exe")));
            Assert.Contains("PacMap.exe -h shows the options", Run.Start(Path.Combine(folder, "PacMap.exe"), folder, "", null, new string[0]));
            var key = Wizard.Software.OpenSubKey("Pacmap");
            Assert.Equal("Packet Mapper", key.GetValue("name"));
            Assert.Equal(folder, key.GetValue("path"));
            Assert.Equal(SameVersion, key.GetValue("version"));
            Assert.Equal("Packet Mapper", Wizard.UninstallEntry.GetValue("DisplayName"));
        }

        [Fact]
        public void Upgrade_InstallsIntoTheRegisteredFolder()
        {
            string folder = Run.TempDir();
            File.WriteAllText(Path.Combine(folder, "PacMap.exe"), "an older version");
            Wizard.Registered(new byte[] { 1, 2 }, folder);
            bool result = Wizard.Play(new List<string>(),
                Wizard.Click("contentText"),
                Wizard.Shows("statusText", "Success."),
                Wizard.Click("exitText"));

            Assert.True(result);
            Assert.Equal(File.ReadAllBytes(PacMapBuilt), File.ReadAllBytes(Path.Combine(folder, "PacMap.exe")));
            Assert.Equal(SameVersion, Wizard.Software.OpenSubKey("Pacmap").GetValue("version"));
        }

        [Fact]
        public void Uninstall_RemovesFolderAndKeys()
        {
            string folder = Run.TempDir();
            File.Copy(PacMapBuilt, Path.Combine(folder, "PacMap.exe"));
            Wizard.Registered(SameVersion, folder);
            Wizard.Software.CreateSubKey(@"Microsoft\Windows\CurrentVersion\Uninstall\{" + Installer.GUID.ToUpper() + "}").SetValue("DisplayName", "Packet Mapper");
            bool result = Wizard.Play(new List<string>(),
                Wizard.Click("contentText"),
                Wizard.Shows("statusText", "Success."),
                Wizard.Click("exitText"));

            Assert.True(result);
            Assert.False(Directory.Exists(folder));
            Assert.Null(Wizard.Software.OpenSubKey("Pacmap"));
            Assert.Null(Wizard.UninstallEntry);
        }

        [Fact]
        public void AFailedStepShowsFailedAndItsError()
        {
            Wizard.Registered(null, null);
            string file = Path.Combine(Run.TempDir(), "a file");
            File.WriteAllText(file, "");
            var dialogs = new List<string>();
            bool result = Wizard.Play(dialogs,
                Wizard.Click("contentText"),
                window => { ((DestinationMenu)Wizard.Find(window, "destinationMenu")).Path = Path.Combine(file, "folder"); return true; },
                Wizard.Click("confirmButton"),
                Wizard.Shows("statusText", "Failed!"),
                Wizard.Click("exitText"));

            Assert.False(result);
            Assert.Contains(dialogs, text => text.Contains("Error: Cannot create installation folder!"));
            Assert.Null(Wizard.Software.OpenSubKey("Pacmap"));
        }

        [Fact]
        public void HomeHandsTheHomepageToTheOpener_AndExitReturnsNoSuccess()
        {
            Wizard.Registered(null, null);
            File.Delete(Wizard.OpenedUrls);
            bool result = Wizard.Play(new List<string>(),
                Wizard.Click("leftText"),
                window => File.Exists(Wizard.OpenedUrls),
                Wizard.Click("rightText"));

            Assert.False(result);
            Assert.Equal(new[] { "http://www.homepage.example" }, File.ReadAllLines(Wizard.OpenedUrls));
        }

        [Fact]
        public void InstallAndUninstallSteps_EachDoItsPart()
        {
            Wizard.Registered(null, null);
            string folder = Path.Combine(Run.TempDir(), "bin");
            string appData = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "Pacmap");
            Installer.DESTINATION = folder;

            var install = Installer.Install();
            Assert.Equal(new[] { 15, 35, 40, 45, 95, 100 }, install.Select(step => step.Value.Key));
            install[0].Key();
            Assert.True(Directory.Exists(folder));
            Assert.True(Directory.Exists(appData));
            install[1].Key();
            Assert.Equal(SameVersion, Wizard.Software.OpenSubKey("Pacmap").GetValue("version"));
            Assert.Equal(Installer.WhatToDo.Uninstall, Installer.IfInstalledBefore());
            install[4].Key();
            Assert.Equal(File.ReadAllBytes(PacMapBuilt), File.ReadAllBytes(Path.Combine(folder, "PacMap.exe")));
            install[5].Key();
            Assert.Equal(folder, Wizard.UninstallEntry.GetValue("InstallLocation"));
            Assert.Equal(new object[] { 1, 4 }, new[] { Wizard.UninstallEntry.GetValue("VersionMajor"), Wizard.UninstallEntry.GetValue("VersionMinor") });

            var uninstall = Installer.Uninstall();
            Assert.Equal(new[] { 20, 32, 44, 46, 75, 100 }, uninstall.Select(step => step.Value.Key));
            uninstall[0].Key();
            Assert.False(File.Exists(Path.Combine(folder, "PacMap.exe")));
            uninstall[3].Key();
            Assert.Equal(Installer.WhatToDo.Install, Installer.IfInstalledBefore());
            Assert.ThrowsAny<Exception>(() => uninstall[3].Key());
            Assert.Equal("Cannot delete registry key \"HKLM/Software/Pacmap\"", uninstall[3].Value.Value);
            uninstall[4].Key();
            Assert.False(Directory.Exists(folder));
            Assert.False(Directory.Exists(appData));
            uninstall[5].Key();
            Assert.Null(Wizard.UninstallEntry);
        }
    }
}
