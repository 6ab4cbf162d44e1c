/*
 * Code-behind for the report wizard view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public partial class ReportWizardView : UserControl
	{
		#region Constructors

		public ReportWizardView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
