/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public partial class RecentWorkspacesView : UserControl
    {
        public RecentWorkspacesView()
        {
            InitializeComponent();
        }
    }
}
