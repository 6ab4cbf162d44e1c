/*
 * Code-behind for the setting reference view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Interaction logic for SettingReferenceView.xaml
    /// </summary>
    public partial class SettingReferenceView : UserControl
    {
        public SettingReferenceView()
        {
            InitializeComponent();
        }
    }
}
