/*
 * MEF-exported extension that plugs the 3D view into the workbench under the identifier "C3DC".
 * Its importing constructor does all of the registration. It registers an action on ViewSetting
 * concepts, the view model type with a localized description, and a PictureExportService for
 * picture export. Running the action publishes a message asking the workbench to open a document
 * view backed by CeetronVisualizationViewModel.
 */
using System.ComponentModel.Composition;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization.C3DC
{
    [Export(typeof(IExtension))]
    public class ExtensionBootstrapper : IExtension, ILocalizable
    {
        /// <summary>
        /// Key under which both the view and the picture export service are registered, so the two
        /// stay paired.
        /// </summary>
        public const string ViewId = "C3DC";

        private readonly IEventAggregator eventAggregator;

        public enum LocalizationKeys
        {
            OpenCeetron,
            Description,
        }

        [ImportingConstructor]
        public ExtensionBootstrapper([Import] ILocalizationService localizationService, [Import] IEventAggregator eventAggregator, [Import] IVisualizationService visualizationService)
        {
            this.eventAggregator = eventAggregator;
            this.LocalizationService = localizationService;

            // The predicate returns true for every argument, so the open action is offered for
            // every ViewSetting.
            ConceptAction.Register<ViewSetting>(typeof(ExtensionBootstrapper), LocalizationKeys.OpenCeetron, this.Open, _ => true);

            visualizationService.RegisterView(ViewId, this.GetLocalizedString(LocalizationKeys.Description), typeof(CeetronVisualizationViewModel));
            visualizationService.RegisterPictureExportService(ViewId, new PictureExportService());
        }

        public ILocalizationService LocalizationService
        {
            get;
        }

        private void Open(ViewSetting viewSetting)
        {
            this.eventAggregator.Publish(new OpenDocumentViewMessage(viewSetting, null, typeof(CeetronVisualizationViewModel), false));
        }

        public IExtensionContainer GetExtensionContainer()
        {
            // Returning null means this extension supplies no nested container.
            return null;
        }
    }
}
