/*
 * Code-behind that only loads the XAML content of the description view.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public partial class DescriptionView : UserControl
    {
        public DescriptionView()
        {
            InitializeComponent();
        }
    }
}
