/*
 * Code-behind that gives the view model the control it drives and keeps keyboard focus on this
 * view. Each time the DataContext changes, the embedded VisualizationControl1 is assigned to the
 * new view model. A mouse press on the viewport moves focus to the view. On unload, the mouse,
 * loaded and unloaded handlers are detached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBBEBEX.One.Graphics.Desktop.C3DC;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.C3DC
{
    /// <summary>
    /// Interaction logic for CeetronVisualizationView.xaml
    /// </summary>
    public partial class CeetronVisualizationView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CeetronVisualizationView"/> class.
        /// </summary>
        public CeetronVisualizationView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.Visualization3DViewDataContextChanged;
            this.VisualizationControl1.PreviewMouseDown += this.Viewport3DMouseDown;
            this.VisualizationControl1.Loaded += ViewportLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        private static void ViewportLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so the view takes focus before the control itself handles the
        /// press.
        /// </summary>
        private void Viewport3DMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Focus();
        }

        private void Visualization3DViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The DataContext must be a CeetronVisualizationViewModel or null, since the hard cast
            // throws for any other type.
            var viewModel = (CeetronVisualizationViewModel)this.DataContext;
            // A null DataContext, as when the view is being torn down, leaves the previous view
            // model untouched.
            if (viewModel == null)
            {
                return;
            }

            // Register view implementation:
            viewModel.VisualizationControl = this.VisualizationControl1;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Because this handler also removes its own subscription, it runs at most once per
            // instance.
            this.VisualizationControl1.PreviewMouseDown -= this.Viewport3DMouseDown;
            this.VisualizationControl1.Loaded -= ViewportLoaded;
            this.Unloaded -= this.OnUnloaded;
        }
    }
}
