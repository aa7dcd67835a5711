/*
 * Owns the main window's current page. The constructor shows the start page with its view model
 * and records a launch action; SwitchView replaces the page with any view and raises a change
 * notification so the bound content updates.
 */
using Install.View;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;

namespace Install.ViewModel
{
    class MainWindowViewModel : ViewModelBase
    {
        public MainWindowViewModel()
        {
            MainView v = new MainView();
            v.DataContext = new MainViewModel();
            SwitchView(v);
            TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.launch_setup, "launch_setup");
        }

        private object contentControl;

        public object ContentControl
        {
            get { return contentControl; }
            private set
            {
                contentControl = value;
                OnPropertyChanged(nameof(ContentControl));
            }
        }

        /// <summary>
        /// Other view models reach this through CacheTool.GetMainWindowViewModel to move between
        /// pages.
        /// </summary>
        public void SwitchView(object control)
        {
            ContentControl = control;
        }
    }
}
