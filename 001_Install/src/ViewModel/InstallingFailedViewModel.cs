/*
 * Backs the page shown after a failed download or install, offering retry and contact actions. The
 * constructor flag picks which failure label is sent with each tracked action. Retry replaces the
 * current page with a new installing page, whose view model starts the download again from its
 * constructor; Contact opens the localized contact link.
 */
using Install.Control;
using Install.Utilites;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using Install.View;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Install.ViewModel
{
    class InstallingFailedViewModel : ViewModelBase
    {
        /// <summary>
        /// True for a failed download and false for a failed install; it only changes the tracking
        /// labels.
        /// </summary>
        private bool _isDownloadError = true;
        private TextBlock _Install_Error_Msg;
        public InstallingFailedViewModel(bool isDownloadProgress)
        {
            _isDownloadError = isDownloadProgress;
            CommandRetry = new ClickCommand(OnRetry);
            CommandContact = new ClickCommand(OnContact);
            // Builds the message as a text block whose "Contact_US" text becomes a clickable link
            // bound to CommandContact.
            Install_Error_Msg = Install.Utilites.Tools.CreateClickTextBlock(GetResourceString("Install_Error_Msg"),
                new BrushConverter().ConvertFromString("#E6E6E6") as Brush,
                GetResourceString("Contact_US"),
                 GetResourceString("Contact_US"),
                CommandContact, "FontButton1");
        }
        private void OnContact(object obj)
        {
            if (_isDownloadError == true)
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Start_Download, "download_result=falied#action=contact_us");
            }
            else
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Start_Download, "install_finished=falied#action=contact_us");
            }
            // The link comes from the current language resources, so it follows the loaded
            // language.
            URLTool.OpenUrl(LanguageTool.GetResourceString("Contact_US_URL"));
        }

        public TextBlock Install_Error_Msg
        {
            get => _Install_Error_Msg;
            set
            {
                _Install_Error_Msg = value;
                OnPropertyChanged(nameof(Install_Error_Msg));
            }
        }

        public ICommand CommandRetry { get; set; }
        public ICommand CommandContact { get; set; }
        private void OnRetry(object obj)
        {
            if (_isDownloadError == true)
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Download_Try_Again, "download_result=failed#action=try_again");
            }
            else
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Download_Try_Again, "install_finished=falied#action=try_again");
            }
            InstallingView v = new InstallingView();
            // The true flag marks this as a retry when InstallingViewModel hands it to
            // DownloadInstall.
            v.DataContext = new InstallingViewModel(true);
            CacheTool.GetMainWindowViewModel().SwitchView(v);
        }
    }

}
