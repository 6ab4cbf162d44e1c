/*
 * Code-behind that hands VisualizationControl1 to the WpfVisualizationViewModel set as DataContext
 * and adopts its command bindings, and takes keyboard focus on any mouse press in the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Wpf
{

  public partial class WpfVisualizationView : UserControl
  {


    public WpfVisualizationView()
    {
      InitializeComponent();

      DataContextChanged += Visualization3DViewDataContextChanged;

      VisualizationControl1.PreviewMouseDown += Viewport3DMouseDown;

      VisualizationControl1.Loaded += (sender, args) => {
        BindRectangleSelection();
      };
    }

    public void BindRectangleSelection()
    {
    }

    /// <summary>
    /// PreviewMouseDown tunnels, so focus moves here before the control handles the press.
    /// </summary>
    private void Viewport3DMouseDown(object sender, MouseButtonEventArgs e)
    {
      // set focus to allow keyboard commands afterwards
      Focus();
    }


    private void Visualization3DViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // The direct cast throws for a DataContext of another type, while null is skipped; the
      // bindings are added again on each change of DataContext.
      WpfVisualizationViewModel visualizationViewModel = (WpfVisualizationViewModel)DataContext;
      if(visualizationViewModel != null)
      {
        visualizationViewModel.VisualizationControl = VisualizationControl1;
        CommandBindings.AddRange(visualizationViewModel.CommandBindings);
      }
    }

  }

}
