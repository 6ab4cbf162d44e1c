/*
 * Code-behind for the create-referential-concept control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public partial class CreateReferentialConceptView : UserControl
    {
        public CreateReferentialConceptView()
        {
            InitializeComponent();
        }
    }
}
