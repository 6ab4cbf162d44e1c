/*
 * Code-behind for the results-state extender's WPF view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for ContainsResultsConceptViewModelExtenderView.xaml
    /// </summary>
    public partial class ContainsResultsConceptViewModelExtenderView
    {
        public ContainsResultsConceptViewModelExtenderView()
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
