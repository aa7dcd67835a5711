/*
 * Hosts the installer's borderless window: it can be dragged, minimized and closed from custom
 * buttons, and its root grid is clipped to rounded corners. Closing before a successful install
 * asks the user to confirm and reports the choice through TracingUserAction.
 * EventManager.OnWindowClosing then has the final say on whether the close goes ahead.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Install.Utilites;
using Install.Utilites.Tracing;
using System.Windows.Media;
using System.ComponentModel;
using Install.Utilites.Tracing.Enum;
using System.Threading;

namespace Install.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 初始化MainWindow
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CustomWindow_Closing(object sender, CancelEventArgs e)
        {
            // After a successful install no prompt is shown and no close event is reported.
            if (!InstallTool.Instance.IsInstallSuccess)
            {
                string tip = string.Format(LanguageTool.GetResourceString("ExitTip"), SoftwareConfig.SoftwareName);
                // The confirmation text is the localized ExitTip resource with the software name
                // filled in; declining cancels the close and reports Cancel_Close.
                if (!Tools.OpenWindowDialog("", tip, Tools.DialogButtonType.OKCancel))
                {
                    TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Cancel_Close, "close_app", null, false);
                    e.Cancel = true;
                    return;
                }

                // The reported action depends on the page shown: Download_Close while
                // InstallingView is the content, Close otherwise.
                if (Part_Conntent.Content is InstallingView)
                    TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Download_Close, "close_app", null, false);
                else
                    TracingUserAction.Instance.SubmitAction(EventCategory.Download_Install_Desktop, EventAction.Close, "close_app", null, false);
            }
            // This overrides any earlier value, so even a confirmed close can still be cancelled
            // here.
            e.Cancel = Utilites.EventManager.OnWindowClosing();
            if (!e.Cancel)
            {
                // The window is hidden first, so it vanishes while the UI thread then blocks for
                // 800 ms before closing continues.
                Hide();
                Thread.Sleep(800);
            }

        }

        /// <summary>
        /// 鼠标拖动
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, which this check guarantees.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }

        }

        /// <summary>
        /// 点击最小化
        /// </summary>
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// 点击关闭window
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// grid 大小改变 裁剪border
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rebuilding on every size change keeps the clip matching the grid's new size.
            Clip(sender as FrameworkElement, new CornerRadius(10), 0);
        }

        /// <summary>
        /// 裁剪border为圆角效果
        /// </summary>
        void Clip(FrameworkElement element, CornerRadius round, double borderThickness = 0)
        {
            // Traces a rounded rectangle clockwise, starting on the left edge below the top-left
            // corner. Each corner is a cubic Bezier whose control points are its start and the
            // sharp corner. Example with 400 by 300, radius 10, thickness 0: start (0,10), curve
            // to (10,0), line to (390,0), curve to (400,10), down to (400,290), curve to
            // (390,300), line to (10,300), curve to (0,290), up to (0,10).
            PathGeometry pathGeo = new PathGeometry();
            PathFigure path = new PathFigure();
            path.StartPoint = new Point(borderThickness, borderThickness + round.TopLeft);
            pathGeo.Figures.Add(path);
            element.Clip = pathGeo;
            double eleWidth = element.ActualWidth;
            double eleHeigh = element.ActualHeight;
            // Before layout ActualWidth and ActualHeight are 0, so the declared Width and Height
            // are used instead.
            if (eleWidth == 0)
                eleWidth = element.Width;
            if (eleHeigh == 0)
                eleHeigh = element.Height;
            BezierSegment bs1 = new BezierSegment();
            bs1.Point1 = new Point(borderThickness, borderThickness + round.TopLeft);
            bs1.Point2 = new Point(borderThickness, borderThickness);
            bs1.Point3 = new Point(round.TopLeft + borderThickness, borderThickness);
            path.Segments.Add(bs1);
            LineSegment ls1 = new LineSegment();
            ls1.Point = new Point(eleWidth - round.TopRight - borderThickness, borderThickness);
            path.Segments.Add(ls1);
            BezierSegment bs2 = new BezierSegment();
            bs2.Point1 = new Point(eleWidth - round.TopRight - borderThickness, borderThickness);
            bs2.Point2 = new Point(eleWidth - borderThickness, borderThickness);
            bs2.Point3 = new Point(eleWidth - borderThickness, round.TopRight + borderThickness);
            path.Segments.Add(bs2);

            LineSegment ls2 = new LineSegment();
            ls2.Point = new Point(eleWidth - borderThickness, eleHeigh - round.BottomRight - borderThickness);
            path.Segments.Add(ls2);
            BezierSegment bs3 = new BezierSegment();
            bs3.Point1 = new Point(eleWidth - borderThickness, eleHeigh - round.BottomRight - borderThickness);
            bs3.Point2 = new Point(eleWidth - borderThickness, eleHeigh - borderThickness);
            bs3.Point3 = new Point(eleWidth - round.BottomRight - borderThickness, eleHeigh - borderThickness);
            path.Segments.Add(bs3);
            LineSegment ls3 = new LineSegment();
            ls3.Point = new Point(round.BottomRight + borderThickness, eleHeigh - borderThickness);
            path.Segments.Add(ls3);
            BezierSegment bs4 = new BezierSegment();
            bs4.Point1 = new Point(round.BottomRight + borderThickness, eleHeigh - borderThickness);
            bs4.Point2 = new Point(borderThickness, eleHeigh - borderThickness);
            bs4.Point3 = new Point(borderThickness, eleHeigh - round.TopLeft - borderThickness);
            path.Segments.Add(bs4);
            LineSegment ls4 = new LineSegment();
            ls4.Point = new Point(borderThickness, round.BottomRight + borderThickness);
            path.Segments.Add(ls4);
        }
    }

}
