/*
 * Code-behind for the table view control, which only loads the content defined in its XAML.
 */
using System.Windows.Controls;
using OBBEBEX.Sigma.ModelCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  /// <summary>
  /// Interaction logic for TableView.xaml
  /// </summary>
  public partial class TableView : UserControl
  {
    public TableView()
    {
      InitializeComponent();
    }
  }
}
