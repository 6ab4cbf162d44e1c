/*
 * Code-behind for the list view control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public partial class ListView : UserControl
    {
        public ListView()
        {
            InitializeComponent();
        }
    }
}
