using System.Windows.Controls;
using OxyPlot.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for PlotView.xaml
    /// </summary>
    public partial class PlotView : UserControl
    {
        /// <summary>
        /// Plot rendering is bound to PlotModel in the view model.
        /// </summary>
        public PlotView()
        {
            InitializeComponent();
        }
    }
}
