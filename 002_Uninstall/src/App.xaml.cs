/*
 * Starts the uninstaller, which runs only when given command-line arguments. The constructor turns
 * on extra TLS versions, and OnStartup then registers logging for exit and unhandled exceptions
 * before anything else. The arguments go to SoftwareConfig.HandleStartupArg, and the main window
 * is shown modally with the shared view model from CacheTool. Exceptions on the UI thread are
 * logged and swallowed, while other unhandled exceptions are only logged.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using Install.Utilites;
using Uninstall.Utilites;
using Uninstall.ViewModel;

namespace Uninstall
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
             // The OR assignment adds TLS 1.1 and 1.2 to the protocols already enabled rather than
             // replacing them, and it runs before any startup code can make a request.
             ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            // The handlers are registered before the argument check, so even the early shutdown
            // below still writes the exit log line.
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.Exit += Current_Exit;
            base.OnStartup(e);
            // Without arguments the app closes at once, with no window and no start log entry.
            if (e.Args.Length==0)
            {
                Current.Shutdown();
                return;
            }
            LogMessage.WriteAsync("uninstall start");

            SoftwareConfig.HandleStartupArg(e);
            var window=new View.MainWindow(){ DataContext = CacheTool.GetMainWindowViewModel()};
            // ShowDialog blocks here until the main window closes.
            window.ShowDialog();
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            LogMessage.Write("uninstall exit");
        }

        /// <summary>
        /// The exception cannot be marked handled at this level, so this log block is the only
        /// record kept before the process ends.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AppDomain domain = sender as AppDomain;
            Exception sysEx = e.ExceptionObject as Exception;
            LogMessage.Write("!!!!!! Crash Infomation !!!!!!");
            LogMessage.Write("version: " + SoftwareConfig.GAVersion);
            LogMessage.Write("run path: " + domain.SetupInformation.ApplicationBase);
            LogMessage.Write("message: " + sysEx.Message);
            LogMessage.Write("stack trace: " + sysEx.StackTrace);
            LogMessage.Write("!!!END!!!");
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the app running after a UI-thread exception,
            // which is only logged.
            e.Handled = true;
            LogMessage.Write("!!!!!! Dispathcer Exception !!!!!!");
            LogMessage.Write("version: " + SoftwareConfig.GAVersion);
            LogMessage.Write("message: " + e.Exception.Message);
            LogMessage.Write("stack trace: " + e.Exception.StackTrace);
            LogMessage.Write("!!!END!!!");
        }
    }
}
