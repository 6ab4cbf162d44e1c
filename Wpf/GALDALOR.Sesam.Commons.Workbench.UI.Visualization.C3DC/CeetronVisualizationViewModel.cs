/*
 * View model for the 3D view that inherits all of its behaviour from
 * OneGraphicsVisualizationViewModel except redrawing. Invalidate is forwarded to whatever
 * VisualizationControl the view assigned when its DataContext was set.
 */
using System.Windows;
using System.Windows.Controls;
using OBBEBEX.One.Geometry;

using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.C3DC;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using Material=OBBEBEX.One.Graphics.Material;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.C3DC
{
    public class CeetronVisualizationViewModel : OneGraphicsVisualizationViewModel
    {
        public CeetronVisualizationViewModel(ILocalizationService localizationService, IViewManager viewManager, IEventAggregator eventAggregator, IWorkspaceService workspaceService, ISaveFileDialogService saveFileDialogService, IScriptingEnvironment scriptingEnvironment, IDispatcherService dispatcherService, IPreferencesService preferencesService, IApplicationConstants applicationConstants, OBBEBEX.Sigma.ApplicationCore.IExceptionService exceptionService)
            : base(localizationService, viewManager, eventAggregator, workspaceService, saveFileDialogService, scriptingEnvironment, dispatcherService, preferencesService, applicationConstants, exceptionService)
        {
        }

        protected override void Invalidate()
        {
            // Until the view has assigned VisualizationControl, the null-conditional call makes
            // invalidation a no-op instead of throwing.
            this.VisualizationControl?.Invalidate();
        }
    }
}
