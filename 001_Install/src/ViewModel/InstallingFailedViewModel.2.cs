using Install.Utilites;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using Install.View;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Install.ViewModel
{
    internal class InstallingFailedViewModel : ViewModelBase
    {
        bool _isDownloadError;

        public ICommand CommandRetry { get; set; }
        public ICommand CommandContoact { get; set; }

        public InstallingFailedViewModel(bool isDownloadProgress)
        {
            _isDownloadError = isDownloadProgress;
            CommandRetry = new ClickCommand(OnRetry);
            CommandContoact = new ClickCommand(OnContact);
            Install_Error_Msg = Tools.CreateClickTextBlock(GetResourceString("Install_Error_Msg"), (Brush)new BrushConverter().ConvertFromString("#E6E6E6"), GetResourceString("Contact_US"), GetResourceString("Contact_US"), CommandContoact, "FontButton");
        }

        private void OnContact(object obj)
        {
            if (_isDownloadError)
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Start_Download, "download_result=falied#action=contact_us");
            else
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Start_Download, "install_finished=falied#action=contact_us");
            URLTool.OpenUrl(LanguageTool.GetResourceString("Contact_US_URL"));
        }

        private TextBlock _Install_Error_Msg;
        public TextBlock Install_Error_Msg
        {
            get { return _Install_Error_Msg; }
            set
            {
                _Install_Error_Msg = value;
                this.OnPropertyChanged("Install_Error_Msg");
            }
        }

        private void OnRetry(object obj)
        {
            if (_isDownloadError)
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Download_Try_Again, "download_result=failed#action=try_again");
            else
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Download_Try_Again, "install_finished=falied#action=try_again");
            var installingView = new InstallingView()
            {
                DataContext = new InstallingViewModel(true)
            };
            CacheTool.GetMainWindowViewModel().SwitchView(installingView);
        }
    }
}
