/*
 * Code-behind for the options view; the constructor only loads the content defined in its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Interaction logic for OptionsView.xaml
    /// </summary>
    public partial class OptionsView : UserControl
    {
        public OptionsView()
        {
            InitializeComponent();
        }
    }
}
