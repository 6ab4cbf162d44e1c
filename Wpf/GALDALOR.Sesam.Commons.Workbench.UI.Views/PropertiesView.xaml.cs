/*
 * Code-behind for the properties panel. Its constructor only loads the XAML through
 * InitializeComponent, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public partial class PropertiesView : UserControl
    {
        public PropertiesView()
        {
            InitializeComponent();
        }
    }
}
