/*
 * Sets up process-wide HTTPS handling, global crash logging and the startup path of the installer.
 * The constructor installs a certificate callback and adds TLS 1.1 and 1.2 before any request
 * runs. OnStartup hooks the exception and exit handlers and exits at once when no command-line
 * arguments are given. Otherwise it passes the arguments to SoftwareConfig and shows MainWindow
 * modally with the view model from CacheTool. Both exception handlers write to LogMessage; only
 * the app-domain one also reports a failure event through TracingUserAction.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Install.Utilites;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;
using Install.View;

namespace Install
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 校验https
        /// </summary>
        public App()
        {
            // The callback is static on ServicePointManager, so it governs every HTTPS request
            // made through that stack in the process, not just this window.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = OnServerCertificateValidation;
            // The |= keeps whatever protocols are already enabled and only adds TLS 1.1 and 1.2.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// 校验函数
        /// </summary>
        private bool OnServerCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool isPassValidate = true;
            // Any SSL policy error, such as a name mismatch or an untrusted chain, rejects the
            // connection. Only the first chain status entry is logged, with a generic line when
            // the chain is missing or empty.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                isPassValidate = false;
                StringBuilder sb = new StringBuilder();
                if (chain != null && chain.ChainStatus.Length > 0)
                {
                    sb.AppendLine("certificate validate infomation: " + chain.ChainStatus[0].StatusInformation);
                }
                else
                {
                    sb.AppendLine("certificate validate error");
                }
                Trace.TraceWarning(sb.ToString());
            }
            return isPassValidate;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            //注册全局异常捕获处理程序
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.Current.Exit += Current_Exit;
            base.OnStartup(e);
            // Handlers are registered before this check, so even the argument-less shutdown path
            // logs its exit through Current_Exit.
            if (e.Args.Length == 0)
            {
                Application.Current.Shutdown();
                return;
            }
            LogMessage.Write("----------------------------------------------------------------");
            LogMessage.Write("install start");
            Utilites.SoftwareConfig.HandleStartupArg(e);
            MainWindow mainWindow = new MainWindow() { DataContext = CacheTool.GetMainWindowViewModel()};
            // ShowDialog blocks here until the window closes.
            mainWindow.ShowDialog();
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            LogMessage.Write("install exit");
        }

        /// <summary>
        /// 捕获所有处理线程上的未经处理的异常
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AppDomain domain = sender as AppDomain;
            Exception ex = e.ExceptionObject as Exception;
            LogMessage.Write("!!!!!! Crash Infomation !!!!!!");
            LogMessage.Write("version: " + SoftwareConfig.GAVersion);
            LogMessage.Write("run path: " + domain.SetupInformation.ApplicationBase);
            LogMessage.Write("message: " + ex.Message);
            LogMessage.Write("stack trace: " + ex.StackTrace);
            LogMessage.Write("!!!END!!!");
            TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Install_Failed, $"install_finished=failed#crashed:{ex.Message}", null, false);
        }


        /// <summary>
        /// 捕获UI线程上未经处理的异常
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher running instead of terminating
            // the application after logging.
            e.Handled = true;
            LogMessage.Write("!!!!!! Dispathcer Exception !!!!!!");
            LogMessage.Write("version: " + SoftwareConfig.GAVersion);
            LogMessage.Write("message: " + e.Exception.Message);
            LogMessage.Write("stack trace: " + e.Exception.StackTrace);
            LogMessage.Write("!!!END!!!");
        }
    }
}
