/*
 * Code-behind for the create-concept control; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public partial class CreateConceptView : UserControl
    {
        public CreateConceptView()
        {
            InitializeComponent();
        }
    }
}
