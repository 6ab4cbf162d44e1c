/*
 * Code-behind for the workspace visibility extender view; it only loads the markup.
 */
using System.Windows.Controls;

using GALDALOR.Sesam.Commons.Presentation.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

public partial class WorkspaceConceptVisibilityExtenderView : UserControl
{
    public WorkspaceConceptVisibilityExtenderView()
    {
        InitializeComponent();
    }
}
