using Install.Utilites;
using System;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Install.View;

namespace Install.ViewModel
{
    internal class MainViewModel : ViewModelBase
    {
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        bool isChecked = true;
        private string _installPath;
        public string InstallPath
        {
            get { return _installPath; }
            private set
            {
                _installPath = value;
                OnPropertyChanged("InstallPath");
            }
        }

        object tremContent;
        public object TremContent
        {
            get { return tremContent; }
            set
            {
                tremContent = value;
                OnPropertyChanged("TremContent");
            }
        }

        public ICommand CommandTermsofUse { get; set; }
        public ICommand CommandInstall { get; set; }
        public ICommand CommandSelectPath { get; set; }

        public MainViewModel()
        {
            CommandTermsofUse = new ClickCommand(OnTermsofUse);
            CommandInstall = new ClickCommand(OnInstall);
            CommandSelectPath = new ClickCommand(OnSelectPath);
            InstallPath = SoftwareConfig.Instance.DefaultInstallPath;
            InitContent();
        }

        private void InitContent()
        {
            ICommand commPrivacyPolicy = new ClickCommand(OnPrivacyPolicy);
            ICommand commTermsofUse = new ClickCommand(OnTermsofUse);
            TremContent = Tools.CreateClickTextBlock(GetResourceString("TermsOfUse_Title"),
                (Brush)new BrushConverter().ConvertFromString("#A5A5A5"),
                new string[] { "{0}", "{1}" },
                new string[] { GetResourceString("Button_PrivacyPolicy"), GetResourceString("Button_TermsofUse") },
                new ICommand[] { commPrivacyPolicy, commTermsofUse }, "StyleTerms");
        }

        private void OnPrivacyPolicy(object obj)
        {
            URLTool.OpenUrl(LanguageTool.GetResourceString("Link_Privacy"));
        }

        private void OnSelectPath(object obj)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = LanguageTool.GetResourceString("ChangePath_Tip");
            var dlgResult = fbd.ShowDialog();
            if (dlgResult == DialogResult.OK && !string.IsNullOrEmpty(fbd.SelectedPath))
            {
                InstallPath = fbd.SelectedPath;
                LogMessage.Write("set install path: " + InstallPath);
            }
        }

        private void OnInstall(object obj)
        {
            if (IsChecked)
            {
                //先检查系统版本
                if (!CheckSystemVersionIsSupport())
                    return;

                var processName = "FocuSee";
                //check running process
                var processes = System.Diagnostics.Process.GetProcessesByName(processName);
                if (processes.Length > 0)
                {
                    var strTipMsg = string.Format(LanguageTool.GetResourceString("SoftwareRunning_Tip"), "FocuSee");
                    if (!Tools.OpenWindowDialog("", strTipMsg, Tools.DialogButtonType.OKCancel))
                        return;
                }

                InstallTool.Instance.InstallPath = InstallPath;
                var installingView = new InstallingView()
                {
                    DataContext = new InstallingViewModel(false)
                };
                CacheTool.GetMainWindowViewModel().SwitchView(installingView);
            }
            else
            {
                var strTipMsg = string.Format(LanguageTool.GetResourceString("AgreeTip"), "FocuSee");
                Tools.OpenWindowDialog("", strTipMsg, Tools.DialogButtonType.OK);
            }
        }

        /// <summary>
        /// 检查系统版本，仅支持win10以上
        /// </summary>
        /// <returns></returns>
        private bool CheckSystemVersionIsSupport()
        {
            bool isSupport = false;
            try
            {
                var env = System.Environment.OSVersion.Version;
                string osVersion = env.Major.ToString() + "." + env.Minor.ToString();
                if (env.Major >= 10)
                {
                    isSupport = true;
                }
                else
                {
                    osVersion = GetOSInfo("Version");
                    Version os_version;
                    if (!Version.TryParse(osVersion, out os_version))
                        isSupport = true;
                    else if (os_version.Major >= 10)
                        isSupport = true;
                }
                LogMessage.Write("os version: " + osVersion);
            }
            catch (Exception ex)
            {
                LogMessage.Write("get os version failed: " + ex.Message);
            }
            if (!isSupport)
            {
                Tools.OpenWindowDialog("", GetResourceString("Install_Error_NotSupportVersion"), Tools.DialogButtonType.OK);
            }
            return isSupport;
        }

        private static string GetOSInfo(string key)
        {
            string strInfo = "";
            try
            {
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                if (moc != null)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        try
                        {
                            strInfo = mo[key].ToString();
                            break;
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError(string.Format("GetOSInfo {0} Exception:{1}", key, ex.ToString()));
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("GetOSInfo {0} Exception:{1}", key, ex.ToString()));
            }
            return strInfo;
        }

        private void OnTermsofUse(object obj)
        {
            URLTool.OpenUrl(LanguageTool.GetResourceString("Link_Terms"));
        }
    }
}
