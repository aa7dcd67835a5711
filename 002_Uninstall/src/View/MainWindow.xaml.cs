/*
 * Code-behind for the main window, which has no standard frame. The left mouse button drags the
 * window, and two buttons minimize or close it. On closing, a tracing event is sent and the window
 * hides before the close goes ahead. Each time the grid changes size, it is clipped again to a
 * rounded rectangle with 10-unit corners.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Install.Utilites.Tracing;
using Install.Utilites.Tracing.Enum;

namespace Uninstall.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The window hides at once and the UI thread then blocks for 800 ms before the close
        /// finishes, so the user does not see the pause.
        /// </summary>
        private void CustomWindow_Closing(object sender, CancelEventArgs e)
        {
            TracingService.Tracing(EventCategory.Download_Install_Desktop, EventAction.US_Close, "close");
            this.Hide();
            System.Threading.Thread.Sleep(800);
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, hence the
            // check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The clip is rebuilt on every resize so its path keeps matching the grid's current
            // size.
            Clip(sender as FrameworkElement, new CornerRadius(10));
        }

        /// <summary>
        /// Builds one figure of straight edges and corner curves. Each corner is a Bezier with both
        /// control points on the edge and at the sharp corner, so it bends toward that corner.
        /// Example: 400x300, radius 10, thickness 0: start (0,10), curve to (10,0), line to
        /// (390,0), curve to (400,10), line to (400,290), curve to (390,300), line to (10,300),
        /// curve to (0,290), line to (0,10).
        /// </summary>
        private void Clip(FrameworkElement element, CornerRadius round, double borderThickness = 0)
        {
            var path = new PathGeometry();
            var figure = new PathFigure { StartPoint = new Point(borderThickness, borderThickness + round.TopLeft) };
            path.Figures.Add(figure);
            // The clip is set before the segments are added; they are added later to this same
            // geometry object.
            element.Clip = path;
            double width = element.ActualWidth;
            double height = element.ActualHeight;
            // ActualWidth and ActualHeight are 0 before layout, so the declared size is used
            // instead, which is NaN when none is set.
            if (width == 0) width = element.Width;
            if (height == 0) height = element.Height;
            var seg1 = new BezierSegment
            {
                Point1 = new Point(borderThickness, borderThickness + round.TopLeft),
                Point2 = new Point(borderThickness, borderThickness),
                Point3 = new Point(round.TopLeft + borderThickness, borderThickness)
            };
            figure.Segments.Add(seg1);
            var lin = new LineSegment
            {
                Point = new Point(width - round.TopRight - borderThickness, borderThickness)
            };
            figure.Segments.Add(lin);
            var seg2 = new BezierSegment
            {
                Point1 = new Point(width - round.TopRight - borderThickness, borderThickness),
                Point2 = new Point(width - borderThickness, borderThickness),
                Point3 = new Point(width - borderThickness, round.TopRight + borderThickness)
            };
            figure.Segments.Add(seg2);
            lin = new LineSegment
            {
                Point = new Point(width - borderThickness, height - round.BottomRight - borderThickness)
            };
            figure.Segments.Add(lin);
            var seg3 = new BezierSegment
            {
                Point1 = new Point(width - borderThickness, height - round.BottomRight - borderThickness),
                Point2 = new Point(width - borderThickness, height - borderThickness),
                Point3 = new Point(width - round.BottomRight - borderThickness, height - borderThickness)
            };
            figure.Segments.Add(seg3);
            lin = new LineSegment
            {
                Point = new Point(round.BottomRight + borderThickness, height - borderThickness)
            };
            figure.Segments.Add(lin);
            var seg4 = new BezierSegment
            {
                Point1 = new Point(round.BottomRight + borderThickness, height - borderThickness),
                Point2 = new Point(borderThickness, height - borderThickness),
                Point3 = new Point(borderThickness, height - round.TopLeft - borderThickness)
            };
            figure.Segments.Add(seg4);
            lin = new LineSegment { Point = new Point(borderThickness, round.BottomRight + borderThickness) };
            figure.Segments.Add(lin);
        }
    }
}
