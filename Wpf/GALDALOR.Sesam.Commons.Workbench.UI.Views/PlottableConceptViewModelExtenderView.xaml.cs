/*
 * Code-behind for the user control that shows the extender; it only loads its XAML-defined content
 * through InitializeComponent.
 */
using GALDALOR.Sesam.Commons.Workbench.UI.Views;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
	/// <summary>
	/// Interaction logic for PlottableConceptViewModelExtenderView.xaml
	/// </summary>
	public partial class PlottableConceptViewModelExtenderView : UserControl
	{
		public PlottableConceptViewModelExtenderView()
		{
			InitializeComponent();
		}
	}
}
