/*
 * Backs the start page: an agreement checkbox, an install path with a folder picker, and the
 * Install command. On install it runs a chain of checks, each of which can stop the flow through a
 * dialog, then passes the chosen path to InstallTool and switches the main window to the
 * installing page. The terms text is a text block with two clickable links that open localized
 * URLs.
 */
using Install.Control;
using Install.Utilites;
using Install.Utilites.Plist;
using Install.Utilites.Tracing.Enum;
using Install.View;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Install.ViewModel
{
    class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            CommandTermsofUse = new ClickCommand(OnTermsofUse);
            CommandInstall = new ClickCommand(OnInstall);
            CommandSelectPath = new ClickCommand(OnSelectPath);
            // Starts from the configured default. Only the folder dialog can change it afterwards,
            // since the setter is private.
            InstallPath = SoftwareConfig.Instance.DefaultInstallPath;

            InitContent();
        }

        private bool _isChecked = true;
        /// <summary>
        /// 是否勾选协议
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private string _installPath;
        /// <summary>
        /// 安装路径
        /// </summary>
        public string InstallPath
        {
            get => _installPath;
            private set
            {
                _installPath = value;
                OnPropertyChanged("InstallPath");
            }
        }
        private object tremContent;

        public object TremContent
        {
            get { return tremContent; }
            set
            {
                tremContent = value;
                OnPropertyChanged(nameof(TremContent));
            }
        }


        public ICommand CommandTermsofUse { get; set; }
        public ICommand CommandInstall { get; set; }
        public ICommand CommandSelectPath { get; set; }

        private void InitContent()
        {
            ICommand privacyCommand = new ClickCommand(OnPrivacyPolicy);
            ICommand termsCommand = new ClickCommand(OnTermsofUse);

            // The "Agree_item" text holds {0} and {1} placeholders, which are replaced in that
            // order by the privacy and terms links.
            TremContent = Install.Utilites.Tools.CreateClickTextBlock(
                 GetResourceString("Agree_item"),
                 new BrushConverter().ConvertFromString("#A5A5A5") as Brush,
                 new string[] { "{0}", "{1}" },
                 new string[] { GetResourceString("Agree_Privacy"), GetResourceString("Agree_Terms") },
                 new ICommand[] { privacyCommand, termsCommand },
                 "StyleTerms");
        }

        private void OnPrivacyPolicy(object obj)
        {
            URLTool.OpenUrl(LanguageTool.GetResourceString("Agree_Privacy_URL"));
        }

        private void OnSelectPath(object obj)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = LanguageTool.GetResourceString("ChangePath_Tip");
            // Cancel or an empty selection leaves the current path untouched.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK
                && !string.IsNullOrEmpty(dialog.SelectedPath))
            {
                InstallPath = dialog.SelectedPath;
                LogMessage.Write("set install path: " + InstallPath);
            }
        }
        private void OnInstall(object obj)
        {
            // Checks run in this order: OS version, a running copy of the product, free disk
            // space, an existing install. A failed OS check stops at once; the other three show
            // OK/Cancel dialogs and stop only if the user cancels. With the agreement unchecked,
            // only a notice is shown.
            if (IsChecked)
            {
                // 开始安装
                if (!CheckSystemVersionIsSupport())
                {
                    return;
                }
                // GetProcessesByName matches the process name without ".exe".
                if (Process.GetProcessesByName(SoftwareConfig.SoftwareName).Length > 0)
                {
                    var message = string.Format(LanguageTool.GetResourceString("SoftwareRunning_Tip"), SoftwareConfig.SoftwareName);
                    if (!Tools.OpenWindowDialog("", message, Tools.DialogButtonType.OKCancel))
                    {
                        return;
                    }
                }

                // Compared in bytes. The -1 returned for an unknown drive is also below the limit,
                // so the warning shows in that case too.
                if (GetHardDiskFreeSpace(InstallPath) < 702545920)
                {
                    var message1 = string.Format(LanguageTool.GetResourceString("Install_Error_No_Enough_Space"), SoftwareConfig.SoftwareName);
                    if (!Tools.OpenWindowDialog("", message1, Tools.DialogButtonType.OKCancel))
                    {
                        return;
                    }
                }

                if (CheckSoftExist(SoftwareConfig.SoftwareName) == true)
                {
                    var message2 = string.Format(LanguageTool.GetResourceString("Alert_Existed_Should_Replace"), SoftwareConfig.SoftwareName);
                    if (!Tools.OpenWindowDialog("", message2, Tools.DialogButtonType.OKCancel))
                    {
                        return;
                    }
                }

                // The path must be set on InstallTool before the installing page is created,
                // because its view model starts the install in its constructor.
                InstallTool.Instance.InstallPath = InstallPath;
                InstallingView v = new InstallingView();
                v.DataContext = new InstallingViewModel(false);
                CacheTool.GetMainWindowViewModel().SwitchView(v);
            }
            else
            {
                var message = string.Format(LanguageTool.GetResourceString("Agree_Alert_Title"), SoftwareConfig.SoftwareName);
                Tools.OpenWindowDialog("", message, Tools.DialogButtonType.OK);
            }
        }

        /// <summary>
        /// 系统是否支持安装
        /// </summary>
        /// <returns></returns>
        private bool CheckSystemVersionIsSupport()
        {
            // Any exception leaves isOk false, which counts as unsupported and shows the dialog.
            bool isOk = false;
            try
            {
                var osVersion = Environment.OSVersion.Version;
                var version = osVersion.Major.ToString() + "." + osVersion.Minor.ToString();
                // Environment.OSVersion can report an older version to an app without a
                // compatibility manifest, so below 10 the WMI Version string is checked as well.
                if (osVersion.Major >= 10)
                {
                    isOk = true;
                }
                else
                {
                    version = GetOSInfo("Version");
                    System.Version wmiVersion;
                    // An empty or unparsable WMI result is treated as supported, so a failed query
                    // doesn't block installing.
                    if (!System.Version.TryParse(version, out wmiVersion))
                    {
                        isOk = true;
                    }
                    else
                    {
                        if (wmiVersion.Major >= 10)
                        {
                            isOk = true;
                        }
                    }
                }
                LogMessage.Write("os version: " + version);
            }
            catch (Exception ex)
            {
                LogMessage.Write("get os version failed: " + ex.Message);
            }
            if (!isOk)
            {
                Tools.OpenWindowDialog("", GetResourceString("Install_Error_NotSupportVersion"), Tools.DialogButtonType.OK);
            }
            return isOk;
        }

        /// <summary>
        /// 获得硬盘剩余空间
        /// </summary>
        public long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            bool bl_status = false;  //表示是否获取到硬盘剩余空间
            long freeSpace = 0;
            // Reduces the path to its root: "D:\Apps\Tool" splits on '\' to "D:" and becomes
            // "D:\", which matches DriveInfo.Name. A UNC path reduces to "\", matches no drive and
            // returns -1.
            str_HardDiskName = str_HardDiskName.Split(new char[] { '\\' })[0] + "\\";
            System.IO.DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                {
                    // TotalFreeSpace counts all free bytes on the volume, regardless of the user's
                    // quota.
                    freeSpace = drive.TotalFreeSpace;
                    bl_status = true;
                }
            }
            if (bl_status == false)
            {
                freeSpace = -1;
            }
            return freeSpace;
        }
        /// <summary>
        /// 是否存在老软件,存在返回TRUE
        /// </summary>
        /// <returns></returns>
        private bool CheckSoftExist(string name)
        {
            bool isExisted = false;
            try
            {
                // Returns true when the fixed uninstall key under HKLM opens; any exception counts
                // as not installed.
                WRegistry hklm = WRegistry.Open(Microsoft.Win32.RegistryHive.LocalMachine);

                WRegistry uninstallKey = hklm.OpenKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\FocuSee");

                uninstallKey.OpenKey(string.Empty);

                isExisted = true;
            }
            catch
            {
                isExisted = false;
            }
            return isExisted;
        }

        private static string GetOSInfo(string key)
        {
            string result = "";
            try
            {
                // Reads key from the first Win32_OperatingSystem instance. Any error is traced and
                // "" is returned.
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                if (moc != null)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        try
                        {
                            result = mo[key].ToString();
                            break;
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.TraceError(string.Format("GetOSInfo {0} Exception:{1}", key, ex.ToString()));
                            break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(string.Format("GetOSInfo {0} Exception:{1}", key, ex.ToString()));
            }
            return result;
        }

        private void OnTermsofUse(object obj)
        {
            URLTool.OpenUrl(LanguageTool.GetResourceString("Link_Terms"));
        }

    }
}
