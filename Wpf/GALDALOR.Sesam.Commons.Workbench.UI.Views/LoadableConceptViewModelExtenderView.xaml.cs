/*
 * Code-behind of the loading extender's WPF user control; the constructor only loads its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  /// <summary>
  /// Interaction logic for LoadableConceptViewModelExtenderView.xaml
  /// </summary>
  public partial class LoadableConceptViewModelExtenderView : UserControl
  {
    public LoadableConceptViewModelExtenderView()
    {
      InitializeComponent();
    }
  }
}
