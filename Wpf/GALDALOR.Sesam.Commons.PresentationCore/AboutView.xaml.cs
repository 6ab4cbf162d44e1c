using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        /// <summary>
        /// DialogService finds this view from AboutViewModel by name and creates it through this
        /// parameterless constructor.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
