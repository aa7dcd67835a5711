/*
 * Removes an installed program: it ends the folder's running programs, deletes the folder, its
 * registry keys, its compatibility-layer value and its shortcuts, and reports progress. Uninstall
 * reads the install folder from the registry, or falls back to its own folder, before deleting the
 * key that held that path, so the order matters. Each deletion runs through TryDo, so a failed
 * step is logged and the rest still run. Progress comes from the file loop in DeleteFolder and
 * ends with a final 100.
 */
using Install.Utilites;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Uninstall.Utilites
{
    /// <summary>
    /// Undoes what InstallTool writes: the install folder, its registry keys and values, and the shortcuts.
    /// </summary>
    class UninstallTool
    {
        private static UninstallTool _instance;
        private static object _lockInit = new object();

        /// <summary>
        /// Progress of the removal, from 0 to 100.
        /// </summary>
        public event Action<double> EventProgress;

        private UninstallTool() { }

        public static UninstallTool Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new UninstallTool();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Uninstall()
        {
            LogMessage.Write("uninstalling......");
            WRegistry reg = WRegistry.Open(RegistryHive.LocalMachine);
            string softwareKey = $@"SOFTWARE\{SoftwareConfig.Company}\{SoftwareConfig.SoftwareName}";
            // The ?. and the as cast turn a null Registry or a non-string value into null, which
            // the fallback below handles.
            string installPath = reg.OpenKey(softwareKey).Registry?.GetValue("Install_Dir") as string;
            if (string.IsNullOrEmpty(installPath))
            {
                // The folder this uninstaller runs from, so a folder is still removed when the key
                // or its value is gone.
                installPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            if (Directory.Exists(installPath))
            {
                // Programs are ended first so that their files are not held open when the deletion
                // starts.
                StopRunningExe(installPath);
                DeleteFolder(installPath);
            }

            LogMessage.Write("delete registry......");
            // This key holding Install_Dir is removed only after the path was read above;
            // DeleteSubKeyTree removes its subkeys too.
            TryDo($"delete <{softwareKey}>", () => reg.DeleteSubKeyTree(softwareKey));
            string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + SoftwareConfig.SoftwareName;
            TryDo($"delete <{uninstallKey}>", () => reg.DeleteSubKeyTree(uninstallKey));
            // The value's name is the uninstaller's full path, so it must be built from the same
            // installPath it was written with.
            string layer = Path.Combine(installPath, SoftwareConfig.UninstallExeName);
            TryDo($"delete <{layer}>", () => reg.OpenKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers").DeleteValue(layer));

            LogMessage.Write("delete shortcut......");
            // Both the all-users desktop and the current user's desktop are tried, and a failure
            // on either is only logged.
            foreach (var desktop in new[] { Environment.SpecialFolder.CommonDesktopDirectory, Environment.SpecialFolder.Desktop })
            {
                string shortcut = Path.Combine(Environment.GetFolderPath(desktop), SoftwareConfig.SoftwareName + ".lnk");
                TryDo($"delete <{shortcut}>", () => File.Delete(shortcut));
            }
            string startMenu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), SoftwareConfig.Company, SoftwareConfig.SoftwareName);
            // Checked first so that an absent start menu folder is not logged as a failure.
            if (Directory.Exists(startMenu))
            {
                TryDo($"delete <{startMenu}>", () => Directory.Delete(startMenu, true));
            }
            // Raised here as well, so listeners reach 100 even when there was no folder or it held
            // no files.
            EventProgress?.Invoke(100);
            LogMessage.Write("uninstall completed");
        }

        /// <summary>
        /// Ends the processes of the folder's programs, all but this uninstaller.
        /// </summary>
        private void StopRunningExe(string folder)
        {
            // Compared without extension, the same form of name that Process.GetProcessesByName
            // matches.
            string self = Path.GetFileNameWithoutExtension(SoftwareConfig.UninstallExeName);
            // Exe files in every subfolder count too, each reduced to its name without extension.
            foreach (var name in Directory.GetFiles(folder, "*.exe", SearchOption.AllDirectories).Select(Path.GetFileNameWithoutExtension))
            {
                // Skipping this name keeps the uninstaller from ending its own process.
                if (string.Equals(name, self, StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (var process in Process.GetProcessesByName(name))
                {
                    TryDo($"end <{name}>", () =>
                    {
                        process.Kill();
                        // Waits up to 3000 ms so the process's files are released before
                        // DeleteFolder; after that the loop moves on anyway.
                        process.WaitForExit(3000);
                    });
                }
            }
        }

        /// <summary>
        /// Deletes the folder's files one by one, raising the progress, then its folders, deepest first.
        /// What cannot be deleted, such as this running uninstaller, is logged and left.
        /// </summary>
        private void DeleteFolder(string folder)
        {
            // Listed once before any deletion, so the total behind the progress stays fixed.
            string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                TryDo($"delete <{file}>", () => File.Delete(file));
                // Progress after file i of n is (i + 1) * 100 / n: with 4 files it goes 25, 50,
                // 75, 100. With no files the loop body never runs, so there is no division by
                // zero.
                EventProgress?.Invoke((i + 1) * 100.0 / files.Length);
            }
            // A child's path extends its parent's, so longest first puts children before parents,
            // and the root comes last. Directory.Delete without recursion fails on a folder still
            // holding a file that could not be deleted, and that failure is only logged.
            foreach (var directory in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length).Append(folder))
            {
                TryDo($"delete <{directory}>", () => Directory.Delete(directory));
            }
        }

        /// <summary>
        /// Runs the action; a failure is logged and left.
        /// </summary>
        private void TryDo(string name, Action action)
        {
            // Catches every exception so that one locked file, missing key or denied process does
            // not stop the remaining steps.
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogMessage.Write($"{name}: {e.Message}");
            }
        }
    }
}
