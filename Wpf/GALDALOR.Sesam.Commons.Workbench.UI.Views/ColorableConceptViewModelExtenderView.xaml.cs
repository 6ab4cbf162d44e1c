/*
 * Code-behind for the color extender's WPF view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for ColorableConceptViewModelExtenderView.xaml
    /// </summary>
    public partial class ColorableConceptViewModelExtenderView
    {
        public ColorableConceptViewModelExtenderView()
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
