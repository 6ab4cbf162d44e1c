using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	/// <summary>
	/// Interaction logic for NewWorkspaceView.xaml
	/// </summary>
	public partial class NewWorkspaceView : UserControl
	{
		/// <summary>
		/// Creates the view for the new workspace dialog.
		/// </summary>
		public NewWorkspaceView()
		{
			InitializeComponent();
		}
	}
}
