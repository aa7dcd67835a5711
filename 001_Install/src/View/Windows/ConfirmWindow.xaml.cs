/*
 * Code-behind for a modal confirmation dialog. It attaches itself to the main window, closes with
 * DialogResult true or false from its two buttons, and resizes and recenters itself as its content
 * grows.
 */
using Install.Utilites;
using System.Windows;

namespace Install.View.Windows
{
    /// <summary>
    /// ConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmWindow : Control.CustomWindow
    {
        public ConfirmWindow()
        {
            InitializeComponent();

            // A window can't own itself, so the owner is set only when this isn't the main window.
            if (Application.Current.MainWindow != this)
                Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return this value to the caller.
            DialogResult = true;
            Close();
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }


        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height follows the content plus 100 pixels, then the window is recentered over
            // Owner.
            Height = e.NewSize.Height + 100;

            Left = Owner.Left + (Owner.ActualWidth - this.ActualWidth) / 2;
            Top = Owner.Top + (Owner.ActualHeight - this.ActualHeight) / 2;
        }
    }
}
