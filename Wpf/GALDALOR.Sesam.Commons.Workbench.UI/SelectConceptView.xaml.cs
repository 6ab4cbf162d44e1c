/*
 * Code-behind for the concept selection view; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	/// <summary>
	///     Interaction logic for SelectConceptView.xaml
	/// </summary>
	public partial class SelectConceptView : UserControl
	{
		#region Constructors

		public SelectConceptView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
