using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using Install.View;

namespace Install.ViewModel
{
    internal class MainWindowViewModel : ViewModelBase
    {
        object contentControl;
        public object ContentControl
        {
            get { return contentControl; }
            private set
            {
                contentControl = value;
                this.OnPropertyChanged("ContentControl");
            }
        }

        public MainWindowViewModel()
        {
            MainView view = new MainView()
            {
                DataContext = new MainViewModel()
            };
            SwitchView(view);
            TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.launch_setup, "launch_setup");
        }

        public void SwitchView(object control)
        {
            ContentControl = control;
        }
    }
}
