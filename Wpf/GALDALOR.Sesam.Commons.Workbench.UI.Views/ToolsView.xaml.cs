using System.Windows.Controls;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for ToolsView.xaml
    /// </summary>
    public partial class ToolsView : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ToolsView class.
        /// </summary>
        public ToolsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
