using System.Windows;

namespace Install.Control
{
    /// <summary>
    /// Base of the installer's dialogs: a borderless, fixed-size window kept out of the taskbar.
    /// </summary>
    public class CustomWindow : Window
    {
        public CustomWindow()
        {
            Width = 420;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
        }
    }
}
