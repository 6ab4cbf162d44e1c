/*
 * Code-behind for the extension manager view; its constructor only loads the XAML-defined
 * component tree.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Interaction logic for ExtensionManagerView.xaml
    /// </summary>
    public partial class ExtensionManagerView : UserControl
    {
        public ExtensionManagerView()
        {
            InitializeComponent();
        }
    }
}
