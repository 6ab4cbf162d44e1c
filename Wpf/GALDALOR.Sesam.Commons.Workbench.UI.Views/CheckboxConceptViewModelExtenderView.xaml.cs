/*
 * Code-behind for the checkbox extender's WPF view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for CheckboxConceptViewModelExtenderView.xaml
    /// </summary>
    public partial class CheckboxConceptViewModelExtenderView
    {
        public CheckboxConceptViewModelExtenderView()
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
