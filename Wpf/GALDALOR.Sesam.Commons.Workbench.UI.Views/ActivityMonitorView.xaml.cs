using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// The activity monitor tool window: the running and completed activities of the workspace.
    /// </summary>
    public partial class ActivityMonitorView : UserControl
    {
        public ActivityMonitorView()
        {
            InitializeComponent();
        }
    }
}
