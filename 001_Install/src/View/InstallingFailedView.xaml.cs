/*
 * Code-behind whose constructor only loads the page's XAML-defined content.
 */
using System.Windows.Controls;

namespace Install.View
{
    /// <summary>
    /// InstallingFailedView.xaml 的交互逻辑
    /// </summary>
    public partial class InstallingFailedView : UserControl
    {
        public InstallingFailedView()
        {
            InitializeComponent();
        }
    }
}
