using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    ///     Interaction logic for StatusView.xaml.
    /// </summary>
    public partial class StatusView
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="StatusView" /> class.
        /// </summary>
        public StatusView()
        {
            InitializeComponent();
        }
    }
}
