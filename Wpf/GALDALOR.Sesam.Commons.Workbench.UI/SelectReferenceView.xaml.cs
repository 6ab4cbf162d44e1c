/*
 * Code-behind for the reference selection dialog; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public partial class SelectReferenceView : UserControl
    {
        public SelectReferenceView()
        {
            InitializeComponent();
        }
    }
}
