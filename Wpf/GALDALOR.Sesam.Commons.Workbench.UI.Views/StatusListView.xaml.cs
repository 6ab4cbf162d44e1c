using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    ///     This view shows a list of status.
    /// </summary>
    public partial class StatusListView : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="StatusListView" /> class.
        /// </summary>
        public StatusListView()
        {
            InitializeComponent();
        }
    }
}
