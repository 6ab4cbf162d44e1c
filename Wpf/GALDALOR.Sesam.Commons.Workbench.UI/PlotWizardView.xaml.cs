/*
 * Code-behind for the plot wizard view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public partial class PlotWizardView : UserControl
	{
		#region Constructors

		public PlotWizardView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
