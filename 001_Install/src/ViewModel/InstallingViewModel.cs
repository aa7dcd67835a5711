/*
 * Backs the progress page. The constructor subscribes to InstallTool's progress event and starts
 * DownloadInstall on a background thread, so creating the object starts the work. Progress values
 * are floored into ProgressValue, and the tip switches from downloading to installing once 100 is
 * reached.
 */
using Install.Utilites;
using System;
using System.Threading.Tasks;

namespace Install.ViewModel
{
    class InstallingViewModel : ViewModelBase
    {
        public InstallingViewModel(bool isRetry)
        {
            this.isRetry = isRetry;
            InstallTip = string.Format(LanguageTool.GetResourceString("Progress_Downloading"), SoftwareConfig.SoftwareName);
            InstallTool.Instance.EventProgress += Instance_EventProgress;
            // Not awaited, so the constructor returns while the download runs.
            Install();
        }

        private void Instance_EventProgress(double obj)
        {
            // For example, 99.7 becomes 99, so the tip only changes when a full 100 arrives.
            ProgressValue = Math.Floor(obj);
            if (ProgressValue >= 100)
            {
                InstallTip = LanguageTool.GetResourceString("Progress_Installing");
            }
        }

        private string _installTip;
        public string InstallTip
        {
            get => _installTip;
            set
            {
                _installTip = value;
                OnPropertyChanged("InstallTip");
            }
        }
        private double progressValue = 0;
        public double ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }
        private bool isRetry = false;

        private async Task Install()
        {
            await Task.Run(async () =>
            {
                // Waits briefly on a pool thread before the long-running call.
                await Task.Delay(200);
                InstallTool.Instance.DownloadInstall(isRetry);
                // Runs only after DownloadInstall returns normally; after that, progress events no
                // longer reach this page.
                InstallTool.Instance.EventProgress -= Instance_EventProgress;
            });
        }
    }

}
