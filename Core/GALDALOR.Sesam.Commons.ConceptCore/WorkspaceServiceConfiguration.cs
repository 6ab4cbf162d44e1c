/*
 * Groups the services a workspace service depends on into one object of public get/set properties,
 * which a caller fills in and passes along as a single unit.
 */
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using ExceptionService = OBBEBEX.Sigma.ApplicationCore.ExceptionService;
using IExceptionService = OBBEBEX.Sigma.ApplicationCore.IExceptionService;
using IContainerFacade = OBBEBEX.Sigma.ApplicationCore.IContainerFacade;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Property bag of the services a workspace service needs; nothing here checks that any of them
    /// is set, so consumers must handle nulls themselves.
    /// </summary>
    public class WorkspaceServiceConfiguration
    {
        /// <summary>
        /// IContainerFacade resolves through the using alias to the OBBEBEX.Sigma.ApplicationCore
        /// interface.
        /// </summary>
        public IContainerFacade ContainerFacade { get; set; }
        public ILocalizationService LocalizationService { get; set; }
        public IEntitlementService EntitlementService { get; set; }
        public IJsonSerializer JsonSerializer { get; set; }
        public ISaveFileDialogService SaveFileDialogService { get; set; }
        public IPreferencesService PreferencesService { get; set; }
        public ITelemetryLogger TelemetryLogger { get; set; }
        public IApplicationPreferences ApplicationPreferences { get; set; }
        /// <summary>
        /// These constants are what the WorkspaceHelper extension methods read to build the
        /// per-user template, extension and package folders.
        /// </summary>
        public IApplicationConstants ApplicationConstants { get; set; }
        public ITaskExecutionService TaskExecutionService { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public IMessageBoxService MessageBoxService { get; set; }
        public IOpenFileDialogService OpenFileDialogService { get; set; }
        /// <summary>
        /// The journal, undo/redo, scripting and change notification services here have the same
        /// types that WorkspaceScriptExecutor's constructor takes.
        /// </summary>
        public IJournalService JournalService { get; set; }
        public IUndoRedoService UndoRedoService { get; set; }
        public IScriptBuilder ScriptBuilder { get; set; }
        public IScriptingService ScriptingService { get; set; }
        public IBackgroundWorkerService BackgroundWorkerService { get; set; }
        public IWorkspaceService WorkspaceService { get; set; }
        public IObjectFactory ObjectFactory { get; set; }
        public IChangeNotificationService ChangeNotificationService { get; set; }
        /// <summary>
        /// IExceptionService resolves through the using alias to the OBBEBEX.Sigma.ApplicationCore
        /// interface, the same type WorkspaceScriptExecutor uses to trace non-script failures.
        /// </summary>
        public IExceptionService ExceptionService { get; set; }
        public IProcessService ProcessService { get; set; }
    }
}
