/*
 * Shows or hides the change-path panel from a check box and holds a slide animation for it. When
 * loaded, the panel is moved up by its own height. Checking the box makes it visible, and
 * unchecking collapses it.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;
using System.Windows;

namespace Install.View
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl
    {
        private double defaultHeight;
        /// <summary>
        /// 初始化MainView
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Part_ChangePath.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Part_ChangePath.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Slides Part_ChangePath along the Y of its RenderTransform, which must therefore expose a
        /// Y property such as a TranslateTransform. Opening goes from minus the panel's height to
        /// 0, and closing goes from 0 to minus the height. With a 120-pixel panel, closing ends at
        /// -120, above its laid-out place.
        /// </summary>
        private void AnimationPanel(bool isOpen, double time = 300)
        {
            double buttonHeight = -Part_ChangePath.ActualHeight;
            double toolHeight = 0;
            if (!isOpen) {
                buttonHeight = 0;
                toolHeight = -Part_ChangePath.ActualHeight;
            }
            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame doubleKeyFrame = new EasingDoubleKeyFrame()
            {
                Value = buttonHeight,
                KeyTime = TimeSpan.FromSeconds(0)
            };
            doubleAnimationUsingKeyFrames.KeyFrames.Add(doubleKeyFrame);
            doubleKeyFrame = new EasingDoubleKeyFrame()
            {
                Value = toolHeight,
                KeyTime = TimeSpan.FromSeconds(time)
            };
            doubleAnimationUsingKeyFrames.KeyFrames.Add(doubleKeyFrame);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, Part_ChangePath);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("RenderTransform.Y"));
            Storyboard sb = new Storyboard();
            sb.Children.Add(doubleAnimationUsingKeyFrames);
            // SnapshotAndReplace starts from the current animated value and drops any running
            // animation on the property.
            Part_ChangePath.BeginStoryboard(sb, HandoffBehavior.SnapshotAndReplace, true);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Part_ChangePath_Loaded(object sender, RoutedEventArgs e)
        {
            // Time 0 puts the panel in its closed position at once.
            this.AnimationPanel(false,0);
        }
    }
}
