/*
 * Installs the application end to end from one shared instance. The caller sets InstallPath, then
 * DownloadInstall runs the whole job synchronously and reports download percentages through
 * EventProgress. The steps are: check for the runtime and install it silently if missing, prepare
 * and empty the install folder, download the 7z archive, unpack an embedded 7z.exe and extract
 * with ZIP_7z, then copy the uninstaller, write registry entries and shortcuts, start the
 * installed program and close the main window. Each stage sends a tracking event. Download
 * failures and extraction failures both switch the UI to the failure view, with a flag telling
 * them apart, while most steps after extraction swallow their own errors.
 */
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using Install.Utilites.ZIP;
using Install.View;
using Install.ViewModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace Install.Utilites
{
    class InstallTool
    {
        /// <summary>
        /// Created lazily by Instance; the private constructor means this field holds the only
        /// instance.
        /// </summary>
        private static InstallTool _instance;

        /// <summary>
        /// Raised from the download callback with the progress value only; total size, speed and
        /// unit are dropped.
        /// </summary>
        public event Action<double> EventProgress;

        /// <summary>
        /// Lock used only while the singleton is first created.
        /// </summary>
        private static object _lockInit = new object();

        /// <summary>
        /// Set by the caller before DownloadInstall; ExecuteDownloadInstall may append the software
        /// name or replace the path with the default one, so read it back afterwards for the final
        /// location.
        /// </summary>
        public string InstallPath { get; set; }
        /// <summary>
        /// Becomes true as soon as extraction succeeds, before the uninstaller copy, registry and
        /// shortcut steps, and nothing here sets it back to false.
        /// </summary>
        public bool IsInstallSuccess { get; set; }
        private InstallTool()
        {

        }

        public static InstallTool Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (_instance == null)
                    lock (_lockInit)
                    {
                        if (_instance == null)
                            _instance = new InstallTool();
                    }
                return _instance;
            }
        }
        /// <summary>
        /// Archive fetched by the download step and saved in the install folder under a fixed
        /// archive name.
        /// </summary>
        private string downloadUrl = "https://downloads.example/package/focusee-64-v1.7z";

        /// <summary>
        /// Public entry point; any exception escaping the run, including one from the runtime
        /// install or the fallback folder creation, becomes an Install_Failed event and the failure
        /// view with the download flag set.
        /// </summary>
        public void DownloadInstall(bool isRetry)
        {
            try
            {
                ExecuteDownloadInstall(isRetry);
            }
            catch (Exception)
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                    EventAction.Install_Failed, $"download_result=failed");
                InstallFailed(true);
            }
        }

        /// <summary>
        /// Treats the runtime as present when the x64 runtimes key under HKLM exists; OpenKey
        /// returns a wrapper around null for a missing key, and that null is what the test checks.
        /// </summary>
        private bool CheckVCEnvironment()
        {
            WRegistry reg = WRegistry.Open(Microsoft.Win32.RegistryHive.LocalMachine);

            WRegistry vcKey = reg.OpenKey(@"Software\WOW6432Node\Microsoft\VisualStudio\14.0\VC\Runtimes\x64");
            if (vcKey.Registry == null)
            {
                return false;
            }
            return true;
        }

        private void DownloadVCEnvironment()
        {
            string downloadVCUrl = "https://download.microsoft.com/download/9/3/F/93FCF1E7-E6A4-478B-96E7-D4B285925B00/vc_redist.x64.exe";
            // Picks a random temp name and draws again until neither a directory nor a file has
            // that name, so the new folder never collides with an existing entry.
            string downVCDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            while (Directory.Exists(downVCDir) || File.Exists(downVCDir))
            {
                downVCDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            Directory.CreateDirectory(downVCDir);
            string downVCPath = Path.Combine(downVCDir, "vc_redist.exe");

            using (WebClient webClient = new WebClient())
            {
                // Blocking download; a network failure throws out to DownloadInstall and fails the
                // install.
                webClient.DownloadFile(downloadVCUrl, downVCPath);
            }

            Process p = new Process();
            p.StartInfo.FileName = downVCPath;
            // Quiet, no-restart switches, so the downloaded installer runs without UI and without
            // rebooting in the middle of the install.
            p.StartInfo.Arguments = "/q /norestart";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            // Draining standard output before WaitForExit keeps the child from blocking on a full
            // output pipe; together they return only after the installer exits.
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            p.Close();
        }

        private void ExecuteDownloadInstall(bool isRetry)
        {
            LogMessage.Write($"installing......");

            // The runtime install runs first and to completion, so the archive download does not
            // start until it finishes.
            if (!CheckVCEnvironment())
            {
                DownloadVCEnvironment();
            }

            bool isDownloadSuccess = false;

            // Example: "D:\Apps" becomes "D:\Apps\" plus the software name, and a path already
            // ending in the name is kept; EndsWith here is case-sensitive, so an ending with
            // different casing gets the name appended again.
            if (!InstallPath.EndsWith(SoftwareConfig.SoftwareName))
            {
                InstallPath = Path.Combine(InstallPath, SoftwareConfig.SoftwareName);
            }

            try
            {
                Directory.CreateDirectory(InstallPath);
            }
            catch (Exception e)
            {
                LogMessage.Write($"create path <{InstallPath}> exception: {e}");
                // Falls back to the configured default path as it stands, without the name suffix;
                // if this creation also throws, DownloadInstall's catch reports the failure.
                InstallPath = SoftwareConfig.Instance.DefaultInstallPath;
                Directory.CreateDirectory(InstallPath);
            }

            //如果文件已存在，杀死进程
            CheckRunningExe();

            //压缩包文件（放置到指定目录下）
            string filePath7Z = Path.Combine(InstallPath, "FocuSee.7z");

            //下载压缩文件
            try
            {
                LogMessage.Write($"download 7z......");
                DownloadManager downloadManager = new DownloadManager();
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Start_Download, $"start_download");
                LogMessage.Write($"download from: {downloadUrl}");
                // DownloadFile reports progress through DownloadProgress; a false return or a
                // missing file afterwards leads to the download-failed branch below.
                isDownloadSuccess = downloadManager.DownloadFile(downloadUrl, filePath7Z, DownloadProgress);
                LogMessage.Write($"download completed: {isDownloadSuccess}");
            }
            catch (Exception e)
            {
                LogMessage.Write($"download 7z exception: {e.Message}");
                string download_result = $"download_result=failed";
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                    EventAction.Download_Failed, download_result);
                InstallFailed(true);
                // Returning here keeps DownloadInstall's outer catch from reporting a second
                // failure.
                return;
            }

            //下载是否完成
            if (isDownloadSuccess && File.Exists(filePath7Z))
            {
                // A retry is tagged action=try_again; a first attempt sends an empty action,
                // giving "download_result=successful#action=".
                var action = isRetry ? "try_again" : "";
                string download_result = $"download_result=successful#action={action}";
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                    EventAction.None, download_result);

                // ZIP_7z.RunProcess looks for 7z.exe in the application base directory, so it must
                // be unpacked there before extraction; an existing copy is reused, and a missing
                // resource makes extraction fail and take the install-failed branch.
                ReleaseResource("7z.exe", System.AppDomain.CurrentDomain.BaseDirectory);
                // The icon is placed in the install folder, where the uninstall entry's
                // DisplayIcon points.
                ReleaseResource("setup.ico", InstallPath);

                LogMessage.Write($"extracting 7z......");
                //解压
                ZIP_7z zip_7z = new ZIP_7z();
                // A time of 1 runs a single extraction of the archive straight into the install
                // folder.
                if (zip_7z.DeCompress(filePath7Z, InstallPath, 1))
                {
                    IsInstallSuccess = true;

                    //复制卸载exe文件到安装目录
                    string uninstallSourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SoftwareConfig.UninstallExeName);
                    string uninstallTargetPath = Path.Combine(InstallPath, SoftwareConfig.UninstallExeName);
                    try
                    {
                        // File.Copy without overwrite relies on the folder having been emptied by
                        // CheckRunningExe; a failure is ignored, and a failed executable copy also
                        // skips the config copy.
                        File.Copy(uninstallSourcePath, uninstallTargetPath);
                        File.Copy(uninstallSourcePath + ".config", uninstallTargetPath + ".config");
                    }
                    catch (Exception) { }

                    try
                    {
                        var pSource = GA4Service.Instance.PSource;
                        // Writes the same source value twice, as "t:<value>" and "v:<value>" on
                        // separate lines; a write failure is ignored.
                        File.WriteAllText(Path.Combine(InstallPath, "track.txt"), $"t:{pSource}\nv:{pSource}");
                    }
                    catch (Exception) { }

                    //写入软件卸载注册表
                    WriteRegistry();
                    //创建快捷方式
                    CreateShortcut();

                    // The finished event is sent whether or not the registry and shortcut steps
                    // succeeded, because both swallow their own errors.
                    TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                        EventAction.Install_Finished, $"install_finished=successful");
                    try
                    {
                        // Removes the archive after extraction; if deletion fails, the archive
                        // stays in the install folder.
                        File.Delete(filePath7Z);
                    }
                    catch (Exception) { }
                    try
                    {
                        LogMessage.Write($"startup......");
                        // A launch failure is reported as an Exception event but does not undo the
                        // install or stop the window from closing.
                        Process.Start(Path.Combine(InstallPath, SoftwareConfig.StartupExeName));
                        TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                            EventAction.Start_Application, $"start_app=successful");
                    }
                    catch (Exception ex)
                    {
                        TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                            EventAction.Exception, $"start_app=falied#Error=:{ex.Message}");
                    }

                    // Dispatcher.Invoke runs the close on the UI thread that owns the window,
                    // whatever thread runs this method, and blocks until the close is done.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        //关闭程序
                        Application.Current.MainWindow?.Close();
                    });
                }
                else
                {
                    TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                            EventAction.Install_Failed, $"install_finished=failed");
                    // false tells the failure view that the download finished and the error came
                    // later, from extraction.
                    InstallFailed(false);
                }
            }
            else
            {
                string download_result = $"download_result=failed";
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop,
                    EventAction.Download_Failed, download_result);
                // true marks a download that returned false or left no archive file.
                InstallFailed(true);
            }
        }

        /// <summary>
        /// Copies the embedded resource "Install.Resource.compoment.&lt;name&gt;" to
        /// targetFolder\&lt;name&gt;; returns false only when the resource is absent, and an
        /// existing target file is left as it is and counts as success, so an older copy is never
        /// replaced.
        /// </summary>
        private bool ReleaseResource(string name, string targetFolder)
        {
            using (System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Install.Resource.compoment." + name))
            {
                if (resourceStream == null)
                {
                    return false;
                }

                string targetPath = System.IO.Path.Combine(targetFolder, name);
                if (System.IO.File.Exists(targetPath))
                {
                    return true;
                }
                // CreateNew never overwrites; after the existence check above, it throws only if
                // the file appears in between.
                using (System.IO.FileStream fileStream = new System.IO.FileStream(targetPath, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite))
                {
                    // Copies in 20 MiB chunks until Read returns 0 at end of stream; a short read
                    // writes only readSize bytes.
                    byte[] byt = new byte[20 * 1024 * 1024];
                    int readSize = 0;

                    while (true)
                    {
                        readSize = resourceStream.Read(byt, 0, byt.Length);
                        if (readSize == 0)
                            break;
                        fileStream.Write(byt, 0, readSize);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Switches the main window to the failure view on the UI thread; the flag is true for
        /// download failures and for anything caught by DownloadInstall, and false when extraction
        /// failed.
        /// </summary>
        private void InstallFailed(bool isDownloadProgress)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var failedView = new InstallingFailedView
                {
                    DataContext = new InstallingFailedViewModel(isDownloadProgress)
                };
                CacheTool.GetMainWindowViewModel().SwitchView(failedView);
            });
        }

        /// <summary>
        /// Adapts the download callback to EventProgress, passing on only the progress value.
        /// </summary>
        private void DownloadProgress(double progress, long totalSize, double speed, string unit)
        {
            EventProgress.Invoke(progress);
        }

        /// <summary>
        /// All shortcut steps share one try, so if the start-menu application shortcut throws, the
        /// uninstaller shortcut is skipped, and any error is dropped silently.
        /// </summary>
        private void CreateShortcut()
        {
            try
            {
                LogMessage.Write($"create shortcut......");
                try
                {
                    // The all-users desktop is tried first; if that throws, the current user's
                    // desktop is used instead.
                    CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                        Path.Combine(InstallPath, SoftwareConfig.StartupExeName), SoftwareConfig.SoftwareName);
                }
                catch (Exception)
                {
                    CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        Path.Combine(InstallPath, SoftwareConfig.StartupExeName), SoftwareConfig.SoftwareName);
                }

                // The start-menu folder is nested as company folder, then software-name folder,
                // under the all-users programs folder.
                string startMenu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), SoftwareConfig.Company, SoftwareConfig.SoftwareName);
                CreateShortcut(startMenu, Path.Combine(InstallPath, SoftwareConfig.StartupExeName), SoftwareConfig.SoftwareName, SoftwareConfig.SoftwareName);
                // The uninstaller shortcut carries the same gv:<version> argument as the registry
                // UninstallString.
                CreateShortcut(startMenu, Path.Combine(InstallPath, SoftwareConfig.UninstallExeName), "FocuSee Uninstall", "", "gv:" + SoftwareConfig.GAVersion);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes folder\name.lnk pointing at target; the folder is created first, and
        /// CreateDirectory does nothing if it already exists.
        /// </summary>
        private void CreateShortcut(string folder, string target, string name, string description = "", string arguments = "")
        {
            Directory.CreateDirectory(folder);

            // Creates the COM object from a CLSID and casts it to the interop WshShell interface;
            // a failed cast yields null, and the next call then throws.
            IWshRuntimeLibrary.WshShell shell = Activator.CreateInstance(
                Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))) as IWshRuntimeLibrary.WshShell;

            string shortcutPath = Path.Combine(folder, name + ".lnk");

            IWshRuntimeLibrary.IWshShortcut shortcut = shell.CreateShortcut(shortcutPath) as IWshRuntimeLibrary.IWshShortcut;
            shortcut.TargetPath = target;
            shortcut.Arguments = arguments;
            shortcut.Description = description;

            // The working directory and the icon both come from the target executable.
            shortcut.WorkingDirectory = Path.GetDirectoryName(target);
            shortcut.WindowStyle = 1; //Normal,3:max,7:min
            shortcut.IconLocation = target;
            shortcut.Save();
        }

        /// <summary>
        /// Registers the install: the install directory under the vendor key, an uninstall entry
        /// under the Windows Uninstall key that Apps and Features lists, and a compatibility flag
        /// that makes the uninstaller run elevated; any exception stops the remaining writes
        /// without notice.
        /// </summary>
        private void WriteRegistry()
        {
            try
            {
                // Old compatibility values for these executables are cleared before new ones are
                // written.
                DeleteAdminRightRegistry();

                LogMessage.Write($"write registry......");
                WRegistry reg = WRegistry.Open(Microsoft.Win32.RegistryHive.LocalMachine);
                var callerixKey = reg.OpenOrCreateKey(@"SOFTWARE\Callerix\FocuSee");
                // Records the final InstallPath, which may be the fallback default path.
                callerixKey.SetValue("Install_Dir", InstallPath, Microsoft.Win32.RegistryValueKind.String);

                var uninstallKey = reg.OpenOrCreateKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\FocuSee");
                uninstallKey.SetValue("DisplayName", SoftwareConfig.SoftwareName);
                uninstallKey.SetValue("Publisher", SoftwareConfig.Publisher);
                uninstallKey.SetValue("DisplayVersion", SoftwareConfig.GAVersion);
                // DWORD 1 for NoModify and NoRepair tells Windows to offer only removal for this
                // entry.
                uninstallKey.SetValue("NoModify", 1, Microsoft.Win32.RegistryValueKind.DWord);
                uninstallKey.SetValue("NoRepair", 1, Microsoft.Win32.RegistryValueKind.DWord);
                uninstallKey.SetValue("DisplayIcon", InstallPath + "\\Setup.ico");
                uninstallKey.SetValue("UninstallString", "\"" + InstallPath + "\\uninstall.exe\" gv:" + SoftwareConfig.GAVersion);
                uninstallKey.SetValue("InstallLocation", InstallPath);
                uninstallKey.SetValue("HelpLink", SoftwareConfig.URLGuide);
                uninstallKey.SetValue("URLInfoAbout", SoftwareConfig.URLAbout);
                uninstallKey.SetValue("URLUpdateInfo", SoftwareConfig.URLUpdateInfo);

                var uninstallAdminKey = WRegistry.Open(Microsoft.Win32.RegistryHive.LocalMachine).OpenOrCreateKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers");
                // The value name is the uninstaller's full path, and "~ RUNASADMIN" is the
                // compatibility layer that asks Windows to run it elevated.
                uninstallAdminKey.SetValue(Path.Combine(InstallPath, SoftwareConfig.UninstallExeName), "~ RUNASADMIN");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears compatibility-layer values for the startup, editor and uninstaller executables
        /// under the install path; any error, such as a missing key or value, is only logged.
        /// </summary>
        private void DeleteAdminRightRegistry()
        {
            try
            {
                WRegistry reg = WRegistry.Open(Microsoft.Win32.RegistryHive.LocalMachine);
                var uninstallAdminKey = reg.OpenKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers");
                uninstallAdminKey?.DeleteValue(Path.Combine(InstallPath, SoftwareConfig.StartupExeName));
                uninstallAdminKey?.DeleteValue(Path.Combine(InstallPath, "FocuSeeEditor.exe"));
                uninstallAdminKey?.DeleteValue(Path.Combine(InstallPath, SoftwareConfig.UninstallExeName));
            }
            catch (Exception e)
            {
                LogMessage.Write($"delete registry: {e.Message}");
            }
        }

        private void WriteUserRegistry(string name)
        {
            try
            {
                var schemaKey = WRegistry.Open(Microsoft.Win32.RegistryHive.CurrentUser)
                    .OpenOrCreateKey(name).OpenOrCreateKey("com.callerix." + SoftwareConfig.SoftwareName.ToLower() + ".oauthredirecturl");
                schemaKey.SetValue("", "URL:com.callerix." + SoftwareConfig.SoftwareName.ToLower() + ".oauthredirecturl");
                schemaKey.SetValue("URL Protocol", "");

                var commandKey = schemaKey.OpenOrCreateKey(@"shell\open\command");
                string command = "\"" + Path.Combine(InstallPath, SoftwareConfig.StartupExeName) + "\" \"%1\"";
                commandKey.SetValue("", command);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empties the install folder: for every .exe found at any depth, all processes with that
        /// name are killed, whatever folder they run from; then all files are deleted and each
        /// top-level subdirectory is removed recursively. Files that cannot be deleted are logged
        /// and left in place.
        /// </summary>
        private void CheckRunningExe()
        {
            foreach (var file in Directory.GetFiles(InstallPath, "*.exe", SearchOption.AllDirectories))
            {
                StopProcess(Path.GetFileNameWithoutExtension(file));
            }

            // The file list is taken after the kills; the 800 ms pause runs only when there is
            // something to delete, giving killed processes time to release their files.
            var files = Directory.GetFiles(InstallPath, "*.*", SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                System.Threading.Thread.Sleep(800);
            }

            foreach (var file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    LogMessage.Write($"delete <{file}>: {e.Message}");
                }
            }

            // Recursive deletion of each top-level subdirectory clears what the file pass left
            // behind; failures are ignored.
            foreach (var directory in Directory.GetDirectories(InstallPath, "*", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Kills every process with a matching name, logging each kill failure and moving on.
        /// </summary>
        private void StopProcess(string name)
        {
            foreach (var process in Process.GetProcessesByName(name))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception e)
                {
                    LogMessage.Write($"end <{name}>: {e.Message}");
                }
            }
        }
    }
}
