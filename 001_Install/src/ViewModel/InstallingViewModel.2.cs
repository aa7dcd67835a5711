using Install.Utilites;
using System;
using System.Windows;

namespace Install.ViewModel
{
    internal class InstallingViewModel : ViewModelBase
    {
        string _installTip;
        public string InstallTip
        {
            get { return _installTip; }
            set
            {
                _installTip = value;
                this.OnPropertyChanged("InstallTip");
            }
        }

        double progressValue;
        public double ProgressValue
        {
            get { return progressValue; }
            set
            {
                progressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        private bool isRetry;

        public InstallingViewModel(bool isRetry)
        {
            this.isRetry = isRetry;
            InstallTip = string.Format(LanguageTool.GetResourceString("Install_Downloading"), "FocuSee");
            InstallTool.Instance.EventProgress += Instance_EventProgress;
            Install();
        }

        private void Instance_EventProgress(double obj)
        {
            ProgressValue = Math.Floor(obj);
            if (ProgressValue >= 100)
            {
                InstallTip = LanguageTool.GetResourceString("Install_Installing");
            }
        }

        private async System.Threading.Tasks.Task Install()
        {
            await System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(200);
                InstallTool.Instance.DownloadInstall(isRetry);
            });
        }
    }
}
