using System.Windows.Controls;
using Uninstall.ViewModel;

namespace Uninstall.View
{
    /// <summary>
    /// The start page; MainWindowViewModel creates it bare, so it makes its own view model.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            DataContext = new MainViewModel();
        }
    }
}
