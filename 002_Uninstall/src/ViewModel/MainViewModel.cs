/*
 * Holds the view models for the uninstaller's pages. MainWindowViewModel keeps the current page in
 * ContentControl and starts on MainView. The uninstall command switches to UninstallingView, whose
 * view model listens for progress and runs the uninstall on a pool thread. When it ends, the UI
 * thread shows UninstallFinishedView, with error text if it failed. Every page change goes through
 * the one MainWindowViewModel from CacheTool, and the finished page's submit command shuts the app
 * down.
 */
using Install;
using Install.Utilites;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using Uninstall.Utilites;
using System.Windows;
using Uninstall.View;
using System.Windows.Controls;

namespace Uninstall.ViewModel
{
    public class MainViewModel : UninstallViewModelBase
    {
        public ICommand CommandUninstall { get; set; }
        public MainViewModel()
        {
            this.CommandUninstall = new ClickCommand(OnUninstall);
            // Texts come from LanguageTool by key; a resource that is missing or null gives a null
            // text.
            this.Title = GetResourceString("HomePage_Title");
            this.Tip = GetResourceString("HomePage_Tip");
        }

        private void OnUninstall(object obj)
        {
            TracingService.Tracing(EventCategory.Download_Install_Desktop, EventAction.US_Start_Uninstall, "start_uninstall");
            // UninstallingViewModel begins the uninstall in its constructor, so the work starts
            // here, before the new page is shown.
            var uninstalling = new View.UninstallingView { DataContext = new UninstallingViewModel() };
            CacheTool.GetMainWindowViewModel().SwitchView(uninstalling);
        }
    }

    /// <summary>
    /// MainWindow的 ViewModel
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private object _contentControl;
        public object ContentControl
        {
            // The change notification tells bindings to show the new page.
            set { _contentControl = value; OnPropertyChanged("ContentControl"); }
            get { return _contentControl; }
        }

        public MainWindowViewModel()
        {
            // CacheTool creates this view model only once, so the launch is traced once per run.
            TracingService.Tracing(EventCategory.Download_Install_Desktop, EventAction.US_Launch_App, "launch_unsetup");
            var view = new Uninstall.View.MainView();
            this.SwitchView(view);
        }
        /// <summary>
        /// 切换视图
        /// </summary>
        /// <param name="view">要切换的视图</param>
        public void SwitchView(object view)
        {
            this.ContentControl = view;
        }
    }

    class UninstallFinishedViewModel : ViewModelBase
    {
        private string email;
        private string errorText;
        private Brush errorForeground;

        /// <summary>
        /// Setting Email first clears ErrorText, so any change to the email removes a shown error.
        /// </summary>
        public string Email { get { return this.email; } set { this.ErrorText = ""; this.email = value; OnPropertyChanged("Email"); } }

        public string ErrorText { get { return this.errorText; } set { this.errorText = value; OnPropertyChanged("ErrorText"); } }

        public Brush ErrorForeground { get { return this.errorForeground; } set { this.errorForeground = value; OnPropertyChanged("ErrorForeground"); } }

        public ICommand CommandSubmit { get; }

        public UninstallFinishedViewModel()
        {
            this.CommandSubmit = new ClickCommand(OnSubmit);
        }

        private void OnSubmit(object obj)
        {
            // The delay runs on a pool thread, and Shutdown is then sent back to the UI thread
            // through the dispatcher.
            Task.Run(async () =>
            {
                await Task.Delay(500);
                System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
                {
                    Application.Current.Shutdown();
                });
            });
        }
    }

    public class UninstallingViewModel : UninstallViewModelBase
    {
        private double progressValue;

        public double ProgressValue { get { return this.progressValue; } set { this.progressValue = value; OnPropertyChanged("ProgressValue"); } }
        public UninstallingViewModel()
        {
            this.Title = GetResourceString("Uninstalling_Title");
            this.VisibilityLogo = Visibility.Collapsed;
            // The handler is attached before Uninstall starts, so early progress reports reach
            // ProgressValue.
            UninstallTool.Instance.EventProgress += Instance_EventProgress;
            // The task is not awaited, so the constructor returns while the uninstall goes on in
            // the background.
            Uninstall();
        }

        private void Instance_EventProgress(double obj)
        {
            ProgressValue = obj;
        }

        private async Task Uninstall()
        {
            await Task.Run(async () =>
            {
                 await Task.Delay(200);
                // The result stays "successful" unless UninstallTool throws; it labels the tracing
                // event and decides whether an error is shown.
                string result = "successful";
                try
                {
                    UninstallTool.Instance.Uninstall();
                }
                catch (Exception e)
                {
                    // The failure goes to the log; it is reported and the finish page shows it.
                    result = "failed";
                    LogMessage.Write($"uninstall failed: {e}");
                }
                TracingService.Tracing(EventCategory.Download_Install_Desktop, EventAction.US_Uninstall_Finished, $"uninstall_finished={result}");
                // Views must be created on the UI thread, so the finished page is built inside
                // Dispatcher.Invoke.
                System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
                {
                    // On failure ErrorText holds the localized failure tip, and on success it is
                    // empty; the red brush is set in both cases.
                    var finishedView = new View.UninstallFinishedView { DataContext = new UninstallFinishedViewModel
                    {
                        ErrorText = result == "failed" ? GetResourceString("Uninstall_Failed_Tip") : "",
                        ErrorForeground = Brushes.Red
                    } };
                    CacheTool.GetMainWindowViewModel().SwitchView(finishedView);
                });
            });
        }
    }
    /// <summary>
    /// Adds the logo visibility, title and tip properties shared by the uninstall pages, each
    /// raising change notification.
    /// </summary>
    public class UninstallViewModelBase : ViewModelBase
    {

        private Visibility visibilityLogo;

        public Visibility VisibilityLogo { get { return this.visibilityLogo; } set { this.visibilityLogo = value; OnPropertyChanged("VisibilityLogo"); } }

        private string title;
        public string Title { get { return this.title; } set { this.title = value; OnPropertyChanged("Title"); } }
        private string tip;

        public string Tip
        {
            get { return tip; }
            set { tip = value; OnPropertyChanged("Tip"); }
        }

    }
}
