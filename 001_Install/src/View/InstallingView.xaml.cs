/*
 * Rotates three advert panels, AD1, AD2 and AD3, with a cross-fade every six seconds while the
 * control is on screen. Loading starts a DispatcherTimer and unloading stops it. Each tick reads
 * ADid to pick the visible panel and the next one, then advances ADid. It then runs a storyboard
 * that fades the current panel's opacity to 0 and the next one's to 1 over one second.
 */
using System.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Install.View
{
    /// <summary>
    /// InstallingView.xaml 的交互逻辑
    /// </summary>
    public partial class InstallingView : UserControl
    {
        /// <summary>
        /// Created on each Loaded and stopped on Unloaded; _isLoaded is tracked but never checked.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer;

        private bool _isLoaded = true;

        /// <summary>
        /// Index of the panel shown before the next tick, cycling 1, 2, 3; it starts at 1, so the
        /// first tick moves from AD1 to AD2.
        /// </summary>
        public int ADid
        {
            get;
            set;
        } = 1;

        /// <summary>
        /// 初始化InstallingView
        /// </summary>
        public InstallingView()
        {
            InitializeComponent();
            // Two Loaded handlers are attached; both run on every load, one resetting the flag and
            // one creating a fresh timer.
            this.Loaded += Control_Loaded;
            this.Unloaded += Control_Unloaded;
            this.Loaded += InstallingView_Loaded;

        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;
            // The null check covers an Unloaded that arrives before any Loaded created the timer.
            timer?.Stop();
        }

        private void InstallingView_Loaded(object sender, RoutedEventArgs e)
        {
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(6);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            double time = 1;
            Grid curGrid = AD1;
            Grid nextGrid = AD2;
            // Example: with ADid 3 the tick fades AD3 out and AD1 in and resets ADid to 1. Any
            // value outside 1 to 3 keeps the defaults, AD1 to AD2, and leaves ADid unchanged, so
            // it never re-enters the cycle by itself.
            switch (ADid) {
                case 1:
                    curGrid = AD1;
                    nextGrid = AD2;
                    ADid = ADid + 1;
                    break;
                case 2:
                    curGrid = AD2;
                    nextGrid = AD3;
                    ADid = ADid + 1;
                    break;
                case 3:
                    curGrid = AD3;
                    nextGrid = AD1;
                    ADid = 1;
                    break;
            }
            // Each panel gets two key-frame animations on Opacity, each eased with CubicEase. The
            // current panel is set to 1 at time zero and to 0 at time seconds; the next panel does
            // the reverse.
            Storyboard storyboard = new Storyboard();

            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame keyFrame1 = new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(0),
                Value = 1
            };
            keyFrame1.EasingFunction = GetEasingFunction();
            animation1.KeyFrames.Add(keyFrame1);
            Storyboard.SetTarget(animation1, curGrid);
            Storyboard.SetTargetProperty(animation1, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(animation1);

            DoubleAnimationUsingKeyFrames animation2 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame keyFrame2 = new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(time),
                Value = 0
            };
            keyFrame2.EasingFunction = GetEasingFunction();
            animation2.KeyFrames.Add(keyFrame2);
            Storyboard.SetTarget(animation2, curGrid);
            Storyboard.SetTargetProperty(animation2, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(animation2);

            DoubleAnimationUsingKeyFrames animation3 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame keyFrame3 = new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(0),
                Value = 0
            };
            keyFrame3.EasingFunction = GetEasingFunction();
            animation3.KeyFrames.Add(keyFrame3);
            Storyboard.SetTarget(animation3, nextGrid);
            Storyboard.SetTargetProperty(animation3, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(animation3);

            DoubleAnimationUsingKeyFrames animation4 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame keyFrame4 = new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(time),
                Value = 1
            };
            keyFrame4.EasingFunction = GetEasingFunction();
            animation4.KeyFrames.Add(keyFrame4);
            Storyboard.SetTarget(animation4, nextGrid);
            Storyboard.SetTargetProperty(animation4, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(animation4);

            storyboard.Begin();
        }

        // 设置缓动
        private IEasingFunction GetEasingFunction()
        {
            // A new easing instance is returned per key frame, so none are shared between
            // animations.
            CubicEase ease = new CubicEase()
            {
                EasingMode = EasingMode.EaseInOut
            };
            return ease;
        }

    }
}
