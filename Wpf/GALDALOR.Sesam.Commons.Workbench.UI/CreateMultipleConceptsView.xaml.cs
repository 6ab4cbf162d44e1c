/*
 * Code-behind for the create-multiple-concepts control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public partial class CreateMultipleConceptsView : UserControl
    {
        public CreateMultipleConceptsView()
        {
            InitializeComponent();
        }
    }
}
