/*
 * Sets up application services at startup as extension methods on IContainerAdapter, ending with
 * building and showing the main window. Each method resolves what it needs from the container
 * itself, so the only shared state is the container, the resolved services and the static
 * ExecutableTaskBase.TaskLicenseService. ConfigurePreferences fills in missing preference defaults
 * and returns the culture name. ConfigureCompositionExtension exports many resolved services
 * before composing extensions. CreateShell registers concept view-model extenders before it
 * creates ShellViewModel. ConfigureTelemetry is async void, so it returns to its caller at its
 * first await and finishes later.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;

using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore;

using GALDALOR.Commons.ModelCore;
using GALDALOR.Commons.Scripting.AutoCompletion;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.Quantities;
using GALDALOR.Sesam.Commons.Workbench.UI.Views;

using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    /// <summary>
    /// This class contains extension methods used to configure
    /// the services needed for the application.
    /// </summary>
    public static class ServicesConfigurationExtensions
    {
        /// <summary>
        /// Configures the serialization service.
        /// </summary>
        /// <returns>Serialization service.</returns>
        public static ISerializationService ConfigureSerialization(this IContainerAdapter containerAdapter)
        {
            // The cast throws InvalidCastException if the registered implementation does not
            // derive from SerializationServiceBase; the registration calls below go through that
            // base type rather than the interface.
            var serializationService = (SerializationServiceBase)containerAdapter.Resolve<ISerializationService>();
            // Registers the concept types found in the assembly that holds WorkspaceBase.
            serializationService.RegisterConceptTypes(typeof(WorkspaceBase).Assembly);

            serializationService.RegisterTypes(
                typeof(ReferentialList<Concept>)
            );

            // From the exported types of the assembly that holds Mass, only those assignable to
            // IQuantity are registered; the next call applies the same filter to the assembly that
            // holds MassLength.
            serializationService.RegisterTypes(
                typeof(Mass).Assembly.ExportedTypes
                    .Where(t => typeof(IQuantity).IsAssignableFrom(t))
                );

            serializationService.RegisterTypes(
                typeof(MassLength).Assembly.ExportedTypes
                    .Where(t => typeof(IQuantity).IsAssignableFrom(t))
                );

            return serializationService;
        }

        /// <summary>
        /// Returns the resolved application service without configuring it further.
        /// </summary>
        internal static IApplicationService ConfigureApplication(this IContainerAdapter containerAdapter)
        {
            return containerAdapter.Resolve<IApplicationService>();
        }

        internal static void ConfigureAutoCompletion(this IContainerAdapter containerAdapter)
        {
            var provider = containerAdapter.Resolve<IAutoCompletionProvider>();
            // The pattern match fails when the resolved scripting service does not implement
            // IScriptingServiceConfig or is null. The provider is then initialized only if it is
            // the concrete AutoCompletionProvider, so any other combination leaves completion
            // untouched and reports nothing.
            if (containerAdapter.Resolve<IScriptingService>() is IScriptingServiceConfig scriptingServiceConfig)
            {
                if (provider is AutoCompletionProvider p)
                {
                    // The provider gets the scripting service's context, namespaces, global types,
                    // global objects and known types as they are at this call.
                    p.Initialize(
                        scriptingServiceConfig.Context,
                        scriptingServiceConfig.Namespaces,
                        scriptingServiceConfig.GlobalTypes,
                        scriptingServiceConfig.GlobalObjects,
                        scriptingServiceConfig.KnownTypes);
                }
            }
        }

        /// <summary>
        /// excludedTypes defaults to null and is passed unchanged to RegisterExtensionConceptTypes.
        /// </summary>
        internal static void ConfigureCompositionExtension(this IContainerAdapter containerAdapter, ILocalizable localizableObject, Type[] excludedTypes = null)
        {
            // The cast throws if the registered extension service is not a
            // CompositionExtensionService.
            var extensionService = (CompositionExtensionService)containerAdapter.Resolve<IExtensionService>();

            // A failure while exporting services or composing is traced, as a heading through
            // localizableObject followed by the exception through the exception service, and then
            // swallowed. Startup continues and concept types are still registered below with
            // whatever composition state was reached.
            try
            {
                containerAdapter.ConfigureExtensionService(extensionService);
            }
            catch (Exception ex)
            {
                localizableObject.TraceLine("Exception during extension configuration:");
                containerAdapter.Resolve<IExceptionService>().Trace(ex);
            }

            extensionService.RegisterExtensionConceptTypes(containerAdapter, excludedTypes);
        }

        internal static IExceptionService ConfigureExceptionService(this IContainerAdapter containerAdapter)
        {
            // Names the IExceptionService from OBBEBEX.Sigma.ApplicationCore explicitly and
            // returns it unconfigured.
            return containerAdapter.Resolve<OBBEBEX.Sigma.ApplicationCore.IExceptionService>();
        }

        internal static void ConfigureJsonSerializer(this IContainerAdapter containerAdapter)
        {
            // Adds the common converters to the resolved JSON serializer.
            containerAdapter.Resolve<IJsonSerializer>().RegisterCommonConverters();
        }

        internal static string ConfigurePreferences(this IContainerAdapter containerAdapter)
        {
            var applicationConstants = containerAdapter.Resolve<IApplicationConstants>();
            var inputUnitManager = containerAdapter.Resolve<IInputUnitManager>();
            var templateManager = containerAdapter.Resolve<ITemplateManager>();
            var preferencesService = containerAdapter.Resolve<IPreferencesService>();

            // Defaults are filled in first so the culture read below comes from the completed
            // preference store.
            ConfigurePreferenceService(preferencesService, applicationConstants, inputUnitManager, templateManager);

            // Falls back to "en-GB" when no localization culture is stored.
            return preferencesService.Get(PreferenceKeys.LocalizationCulture, "en-GB");
        }

        internal static void ConfigureTaskExecution(this IContainerAdapter containerAdapter)
        {
            var preferencesService = containerAdapter.Resolve<IPreferencesService>();
            var eventAggregator = containerAdapter.Resolve<IEventAggregator>();

            var taskExecutionService = containerAdapter.Resolve<ITaskExecutionService>();
            // When no task execution service resolves, the method returns before applying the
            // thread count and before subscribing.
            if (taskExecutionService is null)
            {
                return;
            }

            // The stored value is applied here without a range check, whereas the change handler
            // below only applies positive counts. For example, with 4 stored at start and the
            // preference later changed to 0, the service keeps 4.
            taskExecutionService.NumberOfProcessors = preferencesService.Get(PreferenceKeys.NumberOfLocalExecutionThreads, PreferenceDefaults.NumberOfLocalExecutionThreads);

            // The handler ignores the message contents and rereads the thread-count preference on
            // every PreferencesChangedMessage, whichever preference changed. It captures the
            // resolved services for as long as the subscription lives.
            eventAggregator.Subscribe<PreferencesChangedMessage>(_ =>
            {
                var numberOfProcessors = preferencesService.Get(PreferenceKeys.NumberOfLocalExecutionThreads, PreferenceDefaults.NumberOfLocalExecutionThreads);

                if (numberOfProcessors > 0)
                {
                    taskExecutionService.NumberOfProcessors = numberOfProcessors;
                }
            });
        }

        /// <summary>
        /// Assigns a static property, so the value is shared by every ExecutableTaskBase; when no
        /// licence service resolves, any earlier value is left in place.
        /// </summary>
        internal static void ConfigureTaskLicence(this IContainerAdapter containerAdapter)
        {
            var licenseService = containerAdapter.Resolve<ITaskLicenseService>();
            if (licenseService is not null)
            {
                ExecutableTaskBase.TaskLicenseService = licenseService;
            }
        }

        internal static void ConfigureUndoRedo(this IContainerAdapter containerAdapter)
        {
            // Selects AppendCommand as the undo command type of the resolved undo/redo service.
            containerAdapter.Resolve<IUndoRedoService>().UndoCommandType = UndoCommandType.AppendCommand;
        }

        internal static async void ConfigureTelemetry(this IContainerAdapter containerAdapter)
        {
            // Both services are resolved before the request is made, on the calling thread.
            var telemetryPreferenceClient = containerAdapter.Resolve<ITelemetryPreferenceClient>();
            var preferencesService = containerAdapter.Resolve<IPreferencesService>();

            // Being async void, a failed request is caught and traced here, as no caller can
            // observe it; the stored telemetry preference and timestamp are then left as they were.
            try
            {
                var userPreference = await telemetryPreferenceClient.GetTelemetryPreferenceAsync();
                // A null response returns without changing any stored preference.
                if (userPreference == null) return;

                // The preference and its timestamp are stored as strings from ToString; this
                // method does not call Save on the preferences service.
                preferencesService.Set(PreferenceKeys.DataCollectionPreference, userPreference.TelemetryPreference.ToString());
                preferencesService.Set(PreferenceKeys.DataCollectionPreferenceTimestamp, userPreference.Timestamp.ToString());
            }
            catch (Exception ex)
            {
                containerAdapter.Resolve<IExceptionService>().Trace(ex);
            }
        }

        internal static void ConfigureViewManager(this IContainerAdapter containerAdapter)
        {
            // Tool view models are registered by type alone, while document content types are
            // mapped to the view model that displays them.
            var viewManager = containerAdapter.Resolve<IViewManager>();

            // Register default tool viewmodels.
            viewManager.RegisterToolViewModel<ActivityMonitorViewModel>();
            viewManager.RegisterToolViewModel<CommandViewModel>();
            viewManager.RegisterToolViewModel<OutputViewModel>();
            viewManager.RegisterToolViewModel<StatusViewModel>();
            viewManager.RegisterToolViewModel<BrowserViewModel>();
            viewManager.RegisterToolViewModel<DescriptionViewModel>();
            viewManager.RegisterToolViewModel<ListViewModel>();
            viewManager.RegisterToolViewModel<PropertiesViewModel>();
            viewManager.RegisterToolViewModel<ResultsViewModel>();
            viewManager.RegisterToolViewModel<ToolsViewModel>();

            // Register default document viewmodels.
            viewManager.Configure(typeof(IPlottable), typeof(PlotViewModel));
            // Content implementing ITable is shown through TableViewModel.
            viewManager.Configure(typeof(ITable), typeof(TableViewModel));
        }

        internal static IVisualizationService ConfigureVisualization(this IContainerAdapter containerAdapter)
        {
            return containerAdapter.Resolve<IVisualizationService>();
        }

        internal static void ConfigureXmlLocalization(this IContainerAdapter containerAdapter)
        {
            // Returns when nothing resolves for the localization service or when it is not the XML
            // implementation, so other localization services keep their own settings.
            if (containerAdapter.TryResolve<ILocalizationService>() is not XmlLocalizationService localizationService)
            {
                return;
            }

            // If the executable directory is unknown, Path.Combine("", "Locale") yields the
            // relative path "Locale", which is resolved against the current directory.
            var executableFolder = ApplicationUtilities.GetExecutableDirectory() ?? string.Empty;
            localizationService.RootDirectory = Path.Combine(executableFolder, "Locale");
            // The folder is set by name alone, while RootDirectory above holds the combined path.
            localizationService.LocalizationFolder = "Locale";
        }

        internal static void CreateShell(this IContainerAdapter containerAdapter)
        {
            // Hvis vi allerede venter på å avslutte, så er det ingen grunn til å starte inn hovedvinduet
            if (containerAdapter.Resolve<IApplicationService>().IsExiting())
            {
                return;
            }

            var viewModelFactory = containerAdapter.Resolve<IViewModelFactory>();
            // Throws ArgumentNullException if the container returned no view model factory.
            ArgumentNullException.ThrowIfNull(viewModelFactory, nameof(viewModelFactory));

            // The extenders are registered in the browser view factory before the shell view model
            // exists.
            containerAdapter.RegisterConceptViewModelExtenders();

            var shellViewModel = viewModelFactory.CreateViewModel<ShellViewModel>();

            var mainWindow = new ShellWindow();
            // The window binds to the shell view model through its DataContext.
            mainWindow.DataContext = shellViewModel;

            // Show opens the window without blocking and returns at once.
            mainWindow.Show();
        }

        internal static void InitOutput(this IContainerAdapter containerAdapter)
        {
            // The result is discarded, so the only effect of this call is whatever resolving the
            // output service through TryResolve does.
            containerAdapter.TryResolve<IOutputService>();
        }

        private static void ConfigureExtensionService(this IContainerAdapter containerAdapter, CompositionExtensionService extensionService)
        {
            // Each resolved service is added as an exported value so composed extensions can
            // import it.
            extensionService.AddExportedValue(containerAdapter.Resolve<ILocalizationService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IEventAggregator>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IPreferencesService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<GALDALOR.Sesam.Commons.ApplicationCore.IApplicationService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IApplicationPreferences>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IRibbonManager>());
            extensionService.AddExportedValue(containerAdapter.Resolve<ITaskExecutionService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<ITelemetryLogger>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IScriptBuilder>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IScriptingCapabilities>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IScriptingService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IScriptingEnvironment>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IObjectFactory>());
            extensionService.AddExportedValue(containerAdapter.Resolve<ISerializationService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IWorkspaceService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IJsonSerializer>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IDialogService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IMessageBoxService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IProcessService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IViewManager>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IVisualizationService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IViewModelFactory>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IClipboardService>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IBrowserViewFactory>());
            extensionService.AddExportedValue(containerAdapter.Resolve<IPresentationWorkspaceService>());

            // The cast makes the service export itself under the IExtensionService interface
            // rather than its concrete type.
            extensionService.AddExportedValue((IExtensionService)extensionService);

            // Compose runs after all values are added so imports can be matched against them; any
            // exception here reaches the catch in ConfigureCompositionExtension.
            extensionService.Compose();
        }

        private static void ConfigurePreferenceService(
            IPreferencesService preferencesService,
            IApplicationConstants applicationConstants,
            IInputUnitManager inputUnitManager,
            ITemplateManager templateManager)
        {
            // Tracks whether any default was written so the store is saved only when something
            // changed.
            var save = false;

            // Each of the four keys is filled only when it is missing, empty or whitespace. For
            // example, if only WorkspaceFolder is blank, it alone is set and Save runs once.
            if (string.IsNullOrWhiteSpace(preferencesService.Get<string>(PreferenceKeys.DefaultTemplate, null)))
            {
                preferencesService.Set(PreferenceKeys.DefaultTemplate, templateManager.GetDefaultTemplate());
                save = true;
            }

            if (string.IsNullOrWhiteSpace(preferencesService.Get<string>(PreferenceKeys.DefaultInputUnit, null)))
            {
                preferencesService.Set(PreferenceKeys.DefaultInputUnit, inputUnitManager.GetDefaultInputUnitFile());
                save = true;
            }

            if (string.IsNullOrWhiteSpace(preferencesService.Get<string>(PreferenceKeys.WorkspaceFolder, null)))
            {
                // Uses the process's current directory at the time of this call as the default
                // workspace folder.
                preferencesService.Set(PreferenceKeys.WorkspaceFolder, Directory.GetCurrentDirectory());
                save = true;
            }

            if (string.IsNullOrWhiteSpace(preferencesService.Get<string>(PreferenceKeys.UserTemplatesFolder, null)))
            {
                // The default user template folder is derived from the application constants.
                var userTemplatePath = WorkspaceHelper.GetDefaultUserTemplateFolder(applicationConstants);

                preferencesService.Set(PreferenceKeys.UserTemplatesFolder, userTemplatePath);
                save = true;
            }

            if (save)
            {
                // A store that already held every key is not saved.
                preferencesService.Save();
            }
        }

        private static void RegisterConceptViewModelExtenders(this IContainerAdapter containerAdapter)
        {
            // Registers an extender view model and its view for each concept type or interface.
            // IExecutable reuses the results extender pair, and PlotsFolder, IPlottable and
            // IPlottablePart share the plottable pair.
            var viewFactory = containerAdapter.Resolve<IBrowserViewFactory>();
            viewFactory.RegisterConceptViewModelExtender(typeof(ILoadableConcept), typeof(LoadableConceptViewModelExtender), typeof(LoadableConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(IColorable), typeof(ColorableConceptViewModelExtender), typeof(ColorableConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(IContainsResults), typeof(ContainsResultsConceptViewModelExtender), typeof(ContainsResultsConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(IExecutable), typeof(ContainsResultsConceptViewModelExtender), typeof(ContainsResultsConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(IRenderable), typeof(RenderableConceptViewModelExtender), typeof(RenderableConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(PlotsFolder), typeof(PlottableConceptViewModelExtender), typeof(PlottableConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(IPlottable), typeof(PlottableConceptViewModelExtender), typeof(PlottableConceptViewModelExtenderView));
            viewFactory.RegisterConceptViewModelExtender(typeof(IPlottablePart), typeof(PlottableConceptViewModelExtender), typeof(PlottableConceptViewModelExtenderView));
            // Workflow child concepts from OBBEBEX.Sigma.ConceptCore.ConceptModel get the checkbox
            // extender and its view.
            viewFactory.RegisterConceptViewModelExtender(typeof(OBBEBEX.Sigma.ConceptCore.ConceptModel.IWorkflowChildConcept), typeof(CheckboxConceptViewModelExtender), typeof(CheckboxConceptViewModelExtenderView));
        }
    }
}
