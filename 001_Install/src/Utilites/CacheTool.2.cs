using Install.ViewModel;
using Install.ViewModel.Windows;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Install.Utilites
{
    internal class CacheTool
    {
        static object _lockInit = new object();
        static CacheTool _instance;
        CacheTool() { }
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

        private MainWindowViewModel MainVM { get; set; }

        public static MainWindowViewModel GetMainWindowViewModel()
        {
            if (Instance.MainVM == null)
            {
                Instance.MainVM = new MainWindowViewModel();
            }
            return Instance.MainVM;
        }

        public void OpenChangePathView(bool IsOpen)
        {
            Storyboard sb = new Storyboard();
            DoubleAnimationUsingKeyFrames opacityDakfs = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame _opacityEdkf = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromSeconds(0.18),
                Value = IsOpen ? 552 : 492
            };

            opacityDakfs.KeyFrames.Add(_opacityEdkf);
            Storyboard.SetTarget(opacityDakfs, Application.Current.MainWindow);
            Storyboard.SetTargetProperty(opacityDakfs, new PropertyPath(FrameworkElement.HeightProperty));
            sb.Children.Add(opacityDakfs);
            sb.Begin();
        }
    }
}
