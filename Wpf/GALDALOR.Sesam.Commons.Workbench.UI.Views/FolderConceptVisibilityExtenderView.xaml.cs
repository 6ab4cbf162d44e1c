/*
 * Code-behind of the folder visibility extender's WPF user control; the constructor only loads its
 * XAML through InitializeComponent.
 */
using System.Windows.Controls;

using GALDALOR.Sesam.Commons.Presentation.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  /// <summary>
  /// Interaction logic for FolderConceptVisibilityExtenderView.xaml
  /// </summary>
  public partial class FolderConceptVisibilityExtenderView : UserControl
  {
    public FolderConceptVisibilityExtenderView()
    {
      InitializeComponent();
    }
  }
}
