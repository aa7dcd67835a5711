/*
 * Runs a whole uninstall against a made-up install in the temp folder and real HKLM keys. It then
 * checks that the folder, both keys and the layer value are gone and that progress ended at 100.
 * The extern alias takes SoftwareConfig and UninstallTool from the uninstaller's assembly. Writing
 * under HKLM needs an elevated process.
 */
extern alias uninstall;

using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using uninstall::Install.Utilites;
using uninstall::Uninstall.Utilites;
using Xunit;

namespace Setup.Tests
{
    public class UninstallerTests
    {
        [Fact]
        public void UninstallRemovesTheFolderTheKeysAndTheLayerValue()
        {
            string installPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string softwareKey = $@"SOFTWARE\{SoftwareConfig.Company}\{SoftwareConfig.SoftwareName}";
            string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + SoftwareConfig.SoftwareName;
            string uninstaller = Path.Combine(installPath, SoftwareConfig.UninstallExeName);
            Directory.CreateDirectory(Path.Combine(installPath, "resources"));
            // Files at the top and in a subfolder, so both the file loop and the deepest-first
            // folder removal are exercised.
            File.WriteAllText(Path.Combine(installPath, SoftwareConfig.StartupExeName), "app");
            File.WriteAllText(uninstaller, "uninstaller");
            File.WriteAllText(Path.Combine(installPath, "resources", "data.bin"), "data");
            // What InstallTool.WriteRegistry writes.
            var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            hklm.CreateSubKey(softwareKey).SetValue("Install_Dir", installPath);
            hklm.CreateSubKey(uninstallKey).SetValue("DisplayName", SoftwareConfig.SoftwareName);
            // The value's name is the uninstaller's full path, which Uninstall rebuilds from
            // Install_Dir to delete it.
            hklm.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers").SetValue(uninstaller, "~ RUNASADMIN");
            var progress = new List<double>();
            // Subscribed to the shared singleton and removed after the call, so later uninstalls
            // in the process do not add to this list.
            UninstallTool.Instance.EventProgress += progress.Add;

            UninstallTool.Instance.Uninstall();

            UninstallTool.Instance.EventProgress -= progress.Add;
            Assert.False(Directory.Exists(installPath));
            Assert.Null(hklm.OpenSubKey(softwareKey));
            Assert.Null(hklm.OpenSubKey(uninstallKey));
            Assert.Null(hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers").GetValue(uninstaller));
            Assert.Equal(100, progress[progress.Count - 1]);
        }
    }
}
