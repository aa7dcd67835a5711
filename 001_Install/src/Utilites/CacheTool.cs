/*
 * Holds process-wide runtime state for the installer in one lazily created instance, chiefly the
 * main window's view model, which other view models fetch to switch the visible page. It also
 * animates the main window's height when the path-change area is opened or closed.
 */
using Install.View.Windows;
using Install.ViewModel;
using Install.ViewModel.Windows;
using System;
using System.Windows;

namespace Install.Utilites
{
    /// <summary>
    /// 缓存工具，存储软件运行时的临时数据。
    /// </summary>
    class CacheTool
    {
        /// <summary>
        /// Created on the first read of Instance. The lock and the second null check stop two
        /// threads from each building an instance.
        /// </summary>
        private static CacheTool _instance = null;
        private static object _lockInit = new object();
        private CacheTool() { }

        /// <summary>
        /// 缓存实例
        /// </summary>
        public static CacheTool Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new CacheTool();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 主窗口viewmodel
        /// </summary>
        private MainWindowViewModel MainVM { get; set; }

        /// <summary>
        /// Builds the main window view model on the first call and returns the same object
        /// afterwards. Its constructor already switches the window to the start page.
        /// </summary>
        public static MainWindowViewModel GetMainWindowViewModel()
        {
            if (Instance.MainVM == null)
            {
                Instance.MainVM = new MainWindowViewModel();
            } 
            return Instance.MainVM;
        }

        /// <summary>
        /// Animates the main window to one of two fixed heights over 0.18 s. With a single key
        /// frame, the motion starts from whatever height the window has now.
        /// </summary>
        public void OpenChangePathView(bool IsOpen)
        {
            System.Windows.Media.Animation.Storyboard storyboard = new System.Windows.Media.Animation.Storyboard();

            System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames heightDa = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();

            System.Windows.Media.Animation.EasingDoubleKeyFrame keyFrame1 = new System.Windows.Media.Animation.EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(0.18),
                Value = IsOpen ? 552 : 492
            };
            heightDa.KeyFrames.Add(keyFrame1);

            // Targets Application.Current.MainWindow, so this only works once that window exists.
            System.Windows.Media.Animation.Storyboard.SetTarget(heightDa, Application.Current.MainWindow);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(heightDa, new PropertyPath(FrameworkElement.HeightProperty));
            storyboard.Children.Add(heightDa);
            storyboard.Begin();
        }
    }
}
