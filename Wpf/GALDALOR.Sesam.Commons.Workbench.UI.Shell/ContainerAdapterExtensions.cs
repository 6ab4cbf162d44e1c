/*
 * Registers the application's services into an IContainerAdapter through chainable extension
 * methods, each returning the same adapter. AddServices is the main entry point: it runs the
 * private groups in a fixed order (session, concept, scripting proxies, scripting, persistence,
 * core, presentation, telemetry). Most groups use the IfMissing calls, so whichever registration
 * for an interface runs first is kept. AddScriptedModeServices wraps AddServices for scripted
 * sessions and then registers its own application constants.
 */
using System;
using MELVENIX.Sesam.Telemetry.Logger;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using MELVENIX.Sesam.Telemetry.PreferenceClient;
using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.Sigma.Workbench.UI.Services;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Commons.Scripting.AutoCompletion;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.Workbench.UI.Views;
using Serilog;
using PresentationWorkspaceService = GALDALOR.Sesam.Commons.Workbench.UI.PresentationWorkspaceService;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
  /// <summary>
  ///   Extensions for registering the application services in an <see cref="IContainerAdapter"/>.
  /// </summary>
  public static class ContainerAdapterExtensions
  {
    /// <summary>
    /// Registers scripting proxies ahead of AddScriptingServices in the AddServices chain. As a
    /// result, the later IfMissing registrations of ScriptingService and JavaScriptBuilder for the
    /// same interfaces find these proxies already in place.
    /// </summary>
    public static IContainerAdapter AddProxiesForScripting(this IContainerAdapter containerAdapter)
    {
      var scriptingCapabilities = new ScriptingCapabilities();

      // The single capabilities object is registered under both its interface and its concrete
      // type. Either lookup therefore yields this same instance.
      containerAdapter.RegisterInstance<IScriptingCapabilities>(scriptingCapabilities);
      containerAdapter.RegisterInstance(scriptingCapabilities);

      containerAdapter.RegisterTypeIfMissing<IScriptingService, ScriptingServiceProxy>();
      // The script builder proxy is created here with the JavaScript and Python function
      // formatters and stored as a ready instance rather than a type.
      containerAdapter.RegisterInstanceIfMissing<IScriptBuilder>(new ScriptBuilderProxy(ScriptingConfigurationExtensions.FunctionJsFormatter, ScriptingConfigurationExtensions.FunctionPythonFormatter));

      return containerAdapter;
    }
    /// <summary>
    /// A null sessionInfo is passed through to AddSessionServices, which replaces it with a
    /// non-scripted session.
    /// </summary>
    public static IContainerAdapter AddServices(this IContainerAdapter containerAdapter, SessionInfo? sessionInfo = null)
    {
      // The order matters because of the IfMissing registrations. Session info is registered
      // first, and the scripting proxies come before AddScriptingServices so the proxies take
      // those interfaces.
      containerAdapter
        .AddSessionServices(sessionInfo)
        .AddConceptServices()
        .AddProxiesForScripting()
        .AddScriptingServices()
        .AddPersistenceServices()
        .AddCoreServices()
        .AddPresentationServices()
        .AddTelemetryServices();

      return containerAdapter;
    }

    /// <summary>
    /// The saveWorkspace flag is carried into the SessionInfo created here, with scripted mode
    /// switched on.
    /// </summary>
    public static IContainerAdapter AddScriptedModeServices(this IContainerAdapter containerAdapter, bool saveWorkspace)
    {
      containerAdapter.AddServices(new SessionInfo(scriptedMode: true, saveWorkspace));
      // This unconditional registration runs after AddServices has already registered
      // ApplicationConstants for IApplicationConstants with the IfMissing call, so it is placed
      // last to register the file-based constants on top.
      containerAdapter.RegisterType<IApplicationConstants, ApplicationConstantsFromFile>();

      return containerAdapter;
    }

    /// <summary>
    /// Registers workspace, dependency, input, template, reporting and workspace-script services.
    /// Each one is added only when its interface has no registration yet.
    /// </summary>
    private static IContainerAdapter AddConceptServices(this IContainerAdapter containerAdapter)
    {
      containerAdapter.RegisterTypeIfMissing<IObjectFactory, WorkspaceObjectFactory>();
      containerAdapter.RegisterTypeIfMissing<IWorkspaceService, WorkspaceService>();
      containerAdapter.RegisterTypeIfMissing<IDependencyManager, DependencyManager>();
      containerAdapter.RegisterTypeIfMissing<IInputUnitManager, InputUnitManager>();
      containerAdapter.RegisterTypeIfMissing<ITemplateManager, TemplateManager>();
      // The Word report generator is named with its full ConceptCore namespace path.
      containerAdapter.RegisterTypeIfMissing<IReportGenerator, ConceptCore.ReportGenerator.WordReportGenerator>();
      containerAdapter.RegisterTypeIfMissing<IWorkspaceScriptExecutor, WorkspaceScriptExecutor>();

      return containerAdapter;
    }

    /// <summary>
    /// Registers infrastructure services.
    /// </summary>
    private static IContainerAdapter AddCoreServices(this IContainerAdapter containerAdapter)
    {
      // Registers the adapter itself as IContainerFacade, so services can resolve the container
      // they were registered in.
      containerAdapter.RegisterInstance<IContainerFacade>(containerAdapter);
      // Unlike most lines here, this uses RegisterType rather than the IfMissing variant, so it is
      // not skipped when an earlier registration exists. The same holds for the extension service
      // below.
      containerAdapter.RegisterType<IUndoRedoService, UndoRedoService>();

      containerAdapter.RegisterTypeIfMissing<IOutputService, OutputService>();
      containerAdapter.RegisterTypeIfMissing<IChangeNotificationService, ChangeNotificationService>();
      containerAdapter.RegisterTypeIfMissing<IExceptionHandler, TraceExceptionHandler>();
      containerAdapter.RegisterTypeIfMissing<IEventAggregator, EventAggregator>();
      containerAdapter.RegisterTypeIfMissing<ITaskExecutionService, TaskExecutionService>();
      containerAdapter.RegisterTypeIfMissing<IBackgroundWorkerService, BackgroundWorkerService>();
      containerAdapter.RegisterTypeIfMissing<ILocalizationService, XmlLocalizationService>();
      containerAdapter.RegisterTypeIfMissing<IArchivingService, ArchivingService>();
      containerAdapter.RegisterTypeIfMissing<IProcessService, ProcessService>();
      containerAdapter.RegisterTypeIfMissing<IHelpService, LocalHelpService>();
      containerAdapter.RegisterTypeIfMissing<IScriptExportService, JavaScriptExportService>();
      containerAdapter.RegisterTypeIfMissing<IExceptionService, ExceptionService>();
      containerAdapter.RegisterTypeIfMissing<IEntitlementService, EntitlementService>();
      containerAdapter.RegisterTypeIfMissing<IRenderingService, DebouncingRenderingService>();
      containerAdapter.RegisterType<IExtensionService, CompositionExtensionService>();
      containerAdapter.RegisterTypeIfMissing<ITaskLicenseService, TaskLicensingService>();

      return containerAdapter;
    }

    /// <summary>
    /// Registers JSON serialization, concept serialization and workspace export, in that order.
    /// </summary>
    private static IContainerAdapter AddPersistenceServices(this IContainerAdapter containerAdapter)
    {
      containerAdapter.RegisterTypeIfMissing<IJsonSerializer, JsonSerializer>();
      containerAdapter.RegisterTypeIfMissing<ISerializationService, ConceptSerializationService>();
      containerAdapter.RegisterTypeIfMissing<IWorkspaceExportService, WorkspaceExportService>();

      return containerAdapter;
    }

    /// <summary>
    /// Registers the WPF presentation layer: dialogs, view models, ribbon, preferences and related
    /// UI services. The default ApplicationConstants registered here is the one
    /// AddScriptedModeServices later registers over.
    /// </summary>
    private static IContainerAdapter AddPresentationServices(this IContainerAdapter containerAdapter)
    {
      containerAdapter.RegisterTypeIfMissing<IPresentationWorkspaceService, PresentationWorkspaceService>();
      containerAdapter.RegisterTypeIfMissing<IClipboardService, ClipboardService>();
      containerAdapter.RegisterTypeIfMissing<IApplicationService, WpfApplicationService>();
      containerAdapter.RegisterTypeIfMissing<IViewModelFactory, ViewModelFactory>();
      containerAdapter.RegisterTypeIfMissing<IVisualizationService, VisualizationService>();
      containerAdapter.RegisterTypeIfMissing<IViewManager, ViewManager>();
      containerAdapter.RegisterTypeIfMissing<IConceptTemplateService, ConceptTemplateService>();
      containerAdapter.RegisterTypeIfMissing<IPreferencesService, PreferencesService>();
      containerAdapter.RegisterTypeIfMissing<IApplicationConstants, ApplicationConstants>();
      containerAdapter.RegisterTypeIfMissing<IApplicationPreferences, ApplicationPreferences>();
      containerAdapter.RegisterTypeIfMissing<IPresentationPreferences, PresentationPreferences>();
      containerAdapter.RegisterTypeIfMissing<IRibbonManager, RibbonViewModel>();
      containerAdapter.RegisterTypeIfMissing<IRecentWorkspacesService, RecentWorkspacesService>();
      containerAdapter.RegisterTypeIfMissing<IMessageBoxService, MessageBoxService>();
      containerAdapter.RegisterTypeIfMissing<IFolderDialogService, FolderDialogService>();
      containerAdapter.RegisterTypeIfMissing<IOpenFileDialogService, OpenFileDialogService>();
      containerAdapter.RegisterTypeIfMissing<ISaveFileDialogService, SaveFileDialogService>();
      containerAdapter.RegisterTypeIfMissing<IDialogService, PresentationCore.DialogService>();
      containerAdapter.RegisterTypeIfMissing<IPlotExportService, PlotExportService>();

      // The dispatcher service is built once here and registered as a ready instance, independent
      // of any earlier registration.
      containerAdapter.RegisterInstance<IDispatcherService>(new DispatcherService(null));

      containerAdapter.RegisterTypeIfMissing<IAutoCompletionProvider, AutoCompletionProvider>();

      containerAdapter.RegisterTypeIfMissing<IBrowserViewFactory, BrowserViewFactory>();

      return containerAdapter;
    }

    /// <summary>
    /// Because this runs after AddProxiesForScripting, the IScriptBuilder and IScriptingService
    /// lines here are skipped within AddServices. They take effect only when no proxy was
    /// registered first.
    /// </summary>
    private static IContainerAdapter AddScriptingServices(this IContainerAdapter containerAdapter)
    {
      containerAdapter.RegisterTypeIfMissing<IScriptBuilder, JavaScriptBuilder>();
      containerAdapter.RegisterTypeIfMissing<IScriptableQuantityProvider, QuantityProvider>();
      containerAdapter.RegisterTypeIfMissing<IScriptingService, ScriptingService>();
      containerAdapter.RegisterTypeIfMissing<IScriptingEnvironment, ScriptingEnvironment>();
      containerAdapter.RegisterTypeIfMissing<IJournalService, JournalService>();

      return containerAdapter;
    }

    /// <summary>
    /// Registers the ISessionInfo instance, defaulting to a non-scripted session when none is
    /// supplied.
    /// </summary>
    private static IContainerAdapter AddSessionServices(this IContainerAdapter containerAdapter, SessionInfo? sessionInfo = null)
    {
      if (sessionInfo == null)
      {
        sessionInfo = new SessionInfo(scriptedMode: false);
      }

      containerAdapter.RegisterInstance<ISessionInfo>(sessionInfo);
      return containerAdapter;
    }

    private static IContainerAdapter AddTelemetryServices(this IContainerAdapter containerAdapter)
    {
      // The logger is built by a factory from the application name and version plus a new GUID
      // string, and its files roll hourly. Each run of the factory generates a fresh GUID.
      containerAdapter.RegisterType<ITelemetryLogger>(default, _ => new EventLogger(ApplicationUtilities.GetApplicationName(), ApplicationUtilities.GetApplicationVersion().ToString(), Guid.NewGuid().ToString(), null, RollingInterval.Hour));

      // Only the preference client is conditional here; the logger above is registered
      // unconditionally.
      containerAdapter.RegisterTypeIfMissing<ITelemetryPreferenceClient, TelemetryPreferenceClient>();
      return containerAdapter;
    }
  }
}
