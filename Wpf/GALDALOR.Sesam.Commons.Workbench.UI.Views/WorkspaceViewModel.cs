/*
 * Root node of a tree of ConceptViewModel objects for one workspace. It sets itself as Root and
 * keeps the services passed to its constructor. It hands those services out through getter
 * methods, all internal to this assembly except the one for the browser view model. Setting Filter
 * calls ApplyFilter when SetValue reports a change, and ActiveConceptChanged forwards that
 * notification to every descendant.
 */
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.Workbench.UI;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class WorkspaceViewModel : ConceptViewModel
    {
        private readonly BrowserViewModel browserViewModel;
        private readonly IClipboardService clipboardService;
        private readonly ILocalizationService localizationService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IObjectFactory objectFactory;
        private readonly IPreferencesService preferencesService;
        private readonly IScriptingEnvironment scriptingEnvironment;
        private readonly IWorkspaceService workspaceService;
        private string filter;

        public WorkspaceViewModel(BrowserViewModel browserViewModel, WorkspaceBase workspace,
            ILocalizationService localizationService, IEventAggregator eventAggregator,
            IScriptingEnvironment scriptingEnvironment, IPreferencesService preferencesService,
            IObjectFactory objectFactory, IClipboardService clipboardService, IWorkspaceService workspaceService,
            IMessageBoxService messageBoxService)
            : base(workspace, eventAggregator)
        {
            this.browserViewModel = browserViewModel;
            Root = this;
            // Filter is assigned before the service fields. Anything ApplyFilter does from this
            // assignment therefore runs while those fields are still unassigned.
            Filter = string.Empty;
            this.localizationService = localizationService;
            this.scriptingEnvironment = scriptingEnvironment;
            this.preferencesService = preferencesService;
            this.objectFactory = objectFactory;
            this.clipboardService = clipboardService;
            this.workspaceService = workspaceService;
            this.messageBoxService = messageBoxService;
        }

        public string Filter
        {
            get => filter;
            set
            {
                // ApplyFilter runs only when SetValue returns true for the new value.
                if (SetValue(ref filter, value))
                    ApplyFilter();
            }
        }

        public void ActiveConceptChanged()
        {
            // Any item that is not a ConceptViewModel would make the foreach's cast throw. The
            // true argument is passed to GetDescendants as given.
            foreach (ConceptViewModel genericViewModel in GetDescendants(true))
            {
                genericViewModel.ActiveConceptChanged();
            }
        }

        public BrowserViewModel GetBrowserViewModel()
        {
            return browserViewModel;
        }

        internal IClipboardService GetClipboardService()
        {
            return clipboardService;
        }

        internal IEventAggregator GetEventAggregator()
        {
            // Returns the base class's EventAggregator, which was passed to the base constructor.
            return EventAggregator;
        }

        internal ILocalizationService GetLocalizationService()
        {
            return localizationService;
        }

        internal IMessageBoxService GetMessageBoxService()
        {
            return messageBoxService;
        }

        internal IObjectFactory GetObjectFactory()
        {
            return objectFactory;
        }

        internal IPreferencesService GetPreferencesService()
        {
            return preferencesService;
        }

        internal IScriptingEnvironment GetScriptingEnvironment()
        {
            return scriptingEnvironment;
        }

        internal IWorkspaceService GetWorkspaceService()
        {
            return workspaceService;
        }
    }
}
