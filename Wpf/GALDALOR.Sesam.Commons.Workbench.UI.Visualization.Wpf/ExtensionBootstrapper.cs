/*
 * Plugs a WPF visualization into the application through MEF. The importing constructor registers
 * an open action on ViewSetting, a view under the id "WPF" with a localized description and
 * WpfVisualizationViewModel as its model type, and a PictureExportService under that same id.
 * Running the action publishes a message asking for a document view.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using System.ComponentModel.Composition;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Wpf
{

  [Export(typeof(IExtension))]
  public class ExtensionBootstrapper : IExtension, ILocalizable
  {

    public const string ViewId = "WPF";

    [ImportingConstructor]
    public ExtensionBootstrapper([Import] ILocalizationService localizationService, [Import] IEventAggregator eventAggregator, [Import] IVisualizationService visualizationService)
    {
      this.eventAggregator = eventAggregator;
      LocalizationService = localizationService;
      // The predicate accepts every ViewSetting; eventAggregator is assigned above, before Open is
      // handed out as a callback.
      ConceptAction.Register<ViewSetting>(typeof(ExtensionBootstrapper), LocalizationKeys.OpenWpf, Open, _ => true);
      visualizationService.RegisterView(ViewId, this.GetLocalizedString(LocalizationKeys.Description), typeof(WpfVisualizationViewModel));
      visualizationService.RegisterPictureExportService(ViewId, new PictureExportService());
    }

    private readonly IEventAggregator eventAggregator;

    public ILocalizationService LocalizationService { get; }


    public IExtensionContainer GetExtensionContainer()
    {
      return null;
    }

    private void Open(ViewSetting viewSetting)
    {
      eventAggregator.Publish(new OpenDocumentViewMessage(viewSetting, null, typeof(WpfVisualizationViewModel), false, false));
    }

    public enum LocalizationKeys
    {

      OpenWpf,
      Description
    }

  }

}
