using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Interaction logic for MultipleEditView.xaml
    /// </summary>
    public partial class MultipleEditView : UserControl
    {
        public MultipleEditView()
        {
            // Loads the XAML-defined content; it must run before any named elements are used.
            InitializeComponent();
        }
    }
}
