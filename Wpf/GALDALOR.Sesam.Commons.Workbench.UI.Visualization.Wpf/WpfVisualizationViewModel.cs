/*
 * View model for the WPF view that adds no behaviour of its own: rendering and commands come from
 * OneGraphicsVisualizationViewModel, and the constructor only takes the ten services and forwards
 * them.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Wpf
{

  public class WpfVisualizationViewModel : OneGraphicsVisualizationViewModel
  {

    /// <summary>
    /// Arguments pass to the base constructor in the order received.
    /// </summary>
    public WpfVisualizationViewModel(ILocalizationService localizationService, IViewManager viewManager, IEventAggregator eventAggregator, IWorkspaceService workspaceService, ISaveFileDialogService saveFileDialogService, IScriptingEnvironment scriptingEnvironment, IDispatcherService dispatcherService, IPreferencesService preferencesService, IApplicationConstants applicationConstants, IExceptionService exceptionService)
      : base(localizationService, viewManager, eventAggregator, workspaceService, saveFileDialogService, scriptingEnvironment, dispatcherService, preferencesService, applicationConstants, exceptionService)
    {
    }

  }

}
