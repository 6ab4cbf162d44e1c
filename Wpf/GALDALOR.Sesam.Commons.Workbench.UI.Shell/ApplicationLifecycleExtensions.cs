/*
 * Drives the shell's startup and shutdown once the container is built. RunStartup takes the result
 * stored by CommandLineExtensions.Parse and logs a startup telemetry event with licence details.
 * It then either applies the command-line switches (create or open a workspace, show help, exit)
 * or falls back to the user's startup-action preference, and finally asks for telemetry consent if
 * none is recorded. Exit terminates the background services in a fixed order.
 * ParseCommandLineArguments must run before RunStartup, or a default result with no switches is
 * used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public static class ApplicationLifecycleExtensions
    {
        /// <summary>
        /// Runs as async void, so the caller is not told when startup finishes. The try block
        /// covers only the command-line or preference work and the consent dialog; failures there
        /// are traced as localized startup exceptions and are not rethrown.
        /// </summary>
        public static async void RunStartup(this IContainerAdapter containerAdapter, ILocalizable localizable)
        {
            var commandLineResult = CommandLineExtensions.GetCommandLineResult();

            // When the application is already exiting, no telemetry is logged and no workspace is
            // opened.
            if (containerAdapter.Resolve<IApplicationService>().IsExiting())
            {
                return;
            }

            await LogApplicationStartupTelemetryLog(containerAdapter);

            try
            {
                // Runs before the consent dialog, so a workspace requested on the command line is
                // created or opened first.
                ProcessStartupLogic(containerAdapter, commandLineResult);
                await ShowTelemetryDialogIfRequiredAsync(containerAdapter, commandLineResult);
            }
            catch (Exception exception)
            {
                localizable.TraceLocalizedLine(Bootstrapper.LocalizationKeys.StartupException,
                    exception.Message);
            }
        }

        /// <summary>
        /// Shutdown order: change notifications stop first, then background and task workers, then
        /// licences are released, the workspace is closed, and finally the scripting service is
        /// disposed. A null service at any step is skipped.
        /// </summary>
        public static void Exit(this IContainerAdapter containerAdapter)
        {
            var changeNotificationService = containerAdapter.Resolve<IChangeNotificationService>() as ChangeNotificationService;
            // StopAsync is started but not awaited, so the remaining steps run while it may still
            // be stopping.
            changeNotificationService?.StopAsync();
            containerAdapter.Resolve<IBackgroundWorkerService>()?.Terminate(false);
            containerAdapter.Resolve<ITaskExecutionService>()?.Terminate();
            containerAdapter.Resolve<IEntitlementService>()?.ReleaseAll();
            containerAdapter.Resolve<IWorkspaceService>()?.Close();
            (containerAdapter.Resolve<IScriptingService>() as IDisposable)?.Dispose();
        }

        private static void ProcessStartupLogic(IContainerAdapter containerAdapter,
            CommandLineResult commandLineResult)
        {
            var exceptionHandler = containerAdapter.Resolve<IExceptionHandler>();

            // Any single flag makes the command line win, and the preferred startup action is then
            // skipped entirely.
            if (HasStartupActionableArguments(commandLineResult))
            {
                // Both branches run through the exception handler, so a failing create or open is
                // handled there and does not reach RunStartup's catch.
                exceptionHandler.Handle(() => containerAdapter.ProcessCommandLineArguments(
                    containerAdapter.Resolve<IWorkspaceService>(),
                    containerAdapter.Resolve<IApplicationConstants>(),
                    commandLineResult));

                return;
            }

            exceptionHandler.Handle(() => ProcessStartupAction(
                containerAdapter.Resolve<IPreferencesService>(), containerAdapter.Resolve<IWorkspaceService>(),
                containerAdapter.Resolve<IPresentationWorkspaceService>(),
                containerAdapter.Resolve<IRecentWorkspacesService>()));
        }

        /// <summary>
        /// A workspace name, command input file, template or licence list alone does not count. For
        /// a bare workspace name, Parse has already turned IsOpenWorkspace on.
        /// </summary>
        private static bool HasStartupActionableArguments(CommandLineResult result)
        {
            return result.ShowHelp || result.IsOpenWorkspace || result.IsNewWorkspace
                   || result.ExitAfterRunning || result.DontLock;
        }

        private static async Task ShowTelemetryDialogIfRequiredAsync(IContainerAdapter containerAdapter, CommandLineResult commandLineResult)
        {
            // Awaits the preference client before deciding, so the dialog opens only after the
            // stored preference has been read.
            var telemetryPreferences = await containerAdapter.Resolve<ITelemetryPreferenceClient>().GetTelemetryPreferenceAsync();

            if (ShouldShowTelemetryDialog(telemetryPreferences, commandLineResult))
            {
                containerAdapter.Resolve<IApplicationConstants>()
                    .OpenProductAnalyticsDialog(containerAdapter.Resolve<IDialogService>(), containerAdapter.Resolve<IMessageBoxService>());
            }
        }

        internal static bool ShouldShowTelemetryDialog(UserTelemetryPreference telemetryPreferences,
            CommandLineResult commandLineResult)
        {
            // Unlike the telemetry preference, which may be null, the command line result is
            // required.
            if (commandLineResult == null)
                throw new ArgumentNullException(nameof(commandLineResult), "Command line result cannot be null");
            // Batch runs never show the dialog, whatever the stored preference is.
            if (commandLineResult.RunsInBatchMode())
                return false;

            // The dialog is shown when there is no stored preference or it is still Unset; any
            // explicit choice suppresses it.
            return telemetryPreferences == null || telemetryPreferences.TelemetryPreference ==TelemetryPreference.Unset;
        }

        private static async Task LogApplicationStartupTelemetryLog(IContainerAdapter containerAdapter)
        {
            var telemetryService = containerAdapter.Resolve<MELVENIX.Sesam.Telemetry.Logger.Interfaces.ITelemetryLogger>();
            var entitlementService = containerAdapter.Resolve<IEntitlementService>();
            
            // Get licenses once and reuse to avoid duplicate API calls
            var usedLicences = entitlementService?.GetOccupiedLicences(includeSoftLicences: true).ToList();
            // Only the first occupied licence supplies the entitlement id and customer name; the
            // other licences contribute just their keys to the startup event.
            var primaryLicence = usedLicences?.FirstOrDefault();
            
            // Item1 of the tuple is the customer name; the customer id is not used here.
            var customerInfo = await ResolveCustomerNameAsync(entitlementService, primaryLicence);
        
            // Enrich telemetry with licence information
            EnrichTelemetryWithLicenceInfo(telemetryService, primaryLicence, customerInfo?.Item1);
        
            // Log startup with licence info
            var licenceKeys = usedLicences?.Select(l => l.LicenceKey).ToList();
            // With no entitlement service, licenceKeys is null and is passed through unchanged.
            telemetryService?.LogApplicationStarted(licenceKeys);
        }

        private static async Task<(string customerName, string customerId)?> ResolveCustomerNameAsync(
            IEntitlementService entitlementService, LicenceInfo primaryLicence)
        {
            // Resolution needs a service, a licence and a non-blank entitlement id; otherwise null
            // is returned and no remote lookup happens.
            if (entitlementService != null && primaryLicence != null &&
                !string.IsNullOrWhiteSpace(primaryLicence.EntitlementId))
            {
                return await entitlementService.ResolveCustomerNameAsync(primaryLicence.EntitlementId);
            }

            return null;
        }

        private static void EnrichTelemetryWithLicenceInfo(MELVENIX.Sesam.Telemetry.Logger.Interfaces.ITelemetryLogger telemetryLogger,
            LicenceInfo primaryLicence, string? customerName)
        {
            if (primaryLicence == null)
            {
                return;
            }

            // Both properties are set only when an entitlement id exists, so CompanyName is never
            // set without EntitlementId.
            if (string.IsNullOrWhiteSpace(primaryLicence.EntitlementId))
            {
                return;
            }

            telemetryLogger.SetGlobalProperty("EntitlementId", primaryLicence.EntitlementId);
            // The customer name may be null when the lookup returned nothing.
            telemetryLogger.SetGlobalProperty("CompanyName", customerName);
        }

        private static void ProcessStartupAction(IPreferencesService preferencesService, IWorkspaceService workspaceService,
            IPresentationWorkspaceService presentationWorkspaceService, IRecentWorkspacesService recentWorkspacesService)
        {
            // An already open workspace suppresses the preferred startup action.
            if (workspaceService.GetCurrentWorkspace() != null)
            {
                return;
            }

            // When the preference is missing, NoAction is used and no case matches, so nothing is
            // opened.
            switch (preferencesService.Get(PreferenceKeys.StartupAction, StartupAction.NoAction))
            {
                case StartupAction.NewWorkspace:
                    {
                        presentationWorkspaceService.Create();
                        break;
                    }

                case StartupAction.OpenWorkspace:
                    {
                        presentationWorkspaceService.Open();
                        break;
                    }

                case StartupAction.OpenRecentWorkspace:
                    {
                        // Picks the item with the latest LastOpenedTime; for example, of items
                        // opened on days 3 and 5, day 5 wins.
                        var latestWorkspaceItem = recentWorkspacesService
                            .GetRecentWorkspaceItems()
                            .OrderByDescending(x => x.LastOpenedTime)
                            .FirstOrDefault();

                        // An empty recent list leaves the shell without a workspace.
                        if (latestWorkspaceItem != null)
                        {
                            workspaceService.Open(latestWorkspaceItem.FullPath);
                        }

                        break;
                    }
            }
        }

        private static void ProcessCommandLineArguments(this IContainerAdapter containerAdapter, 
            IWorkspaceService workspaceService,
            IApplicationConstants applicationConstants,
            CommandLineResult? result)
        {
            // A null result does nothing, including no exit.
            if (result == null)
            {
                return;
            }

            // Help is exclusive: after the usage box is shown, no workspace is created or opened
            // and /exit is not honoured.
            if (result.ShowHelp)
            {
                containerAdapter.Resolve<IMessageBoxService>()
                    .Show(CommandLineExtensions.GetCommandLineArgumentUsage(), "Usage", MessageBoxButtons.OK,
                        MessageBoxIcon.None, Application.Current?.MainWindow);
                return;
            }

            var preferencesService = containerAdapter.Resolve<IPreferencesService>();
            var templateManager = containerAdapter.Resolve<ITemplateManager>();
            // The template is chosen even for /old, though only the create branch uses it.
            var templateFilePath = SelectTemplateFile(templateManager, result);
            var unitOfMeasureTemplateName = preferencesService.Get<string>("Metric (m, kg)");            
            if (result.IsNewWorkspace)
            {
                // The empty string is passed for the third argument; the command input file is
                // handed to Create so it can run against the new workspace.
                workspaceService.Create(applicationConstants.WorkspaceType, result.WorkspaceFolder, string.Empty,
                    result.WorkspaceName, templateFilePath, unitOfMeasureTemplateName,
                    applicationConstants.WorkspaceExtension, result.CommandInputFile);
                // A new workspace is saved immediately after creation.
                workspaceService.Save();
            }
            else if (result.IsOpenWorkspace)
            {
                // Folder and name come from Parse, and the extension is appended, so "C:\Work" and
                // "Proj" give "C:\Work\Proj" plus the workspace extension.
                var workspaceFullPath = Path.Combine(result.WorkspaceFolder,
                    result.WorkspaceName + applicationConstants.WorkspaceExtension);

                workspaceService.Open(workspaceFullPath, result.CommandInputFile);
            }

            if (result.ExitAfterRunning)
            {
                // Requested after the workspace has been created or opened, so the command input
                // file has been passed along first.
                containerAdapter.Resolve<IApplicationService>().Exit(0);
            }

            // LockWorkspaces is assigned only when /dontlock is given, and then becomes false;
            // without the switch it keeps its current value.
            if (!result.DontLock)
            {
                return;
            }

            workspaceService.LockWorkspaces = !result.DontLock;
        }

        private static string? SelectTemplateFile(ITemplateManager templateManager, CommandLineResult result)
        {
            var templateFilePath = templateManager.GetTemplateFilePath(result.TemplateName);
            // A command input file on a new workspace overrides any /template with the empty
            // template.
            if (result.IsNewWorkspace && !string.IsNullOrWhiteSpace(result.CommandInputFile))
            {
                templateFilePath = templateManager.GetEmptyTemplate();

                // A template name given together with a command input file is ignored, and a trace
                // line reports this.
                if (!string.IsNullOrWhiteSpace(result.TemplateName))
                {
                    Trace.WriteLine("Command input file is provided, omit the template argument and use template " +
                                    templateFilePath + ".");
                }
            }

            // Falls back to the default template when the named or empty template lookup yields
            // nothing.
            if (result.IsNewWorkspace && string.IsNullOrWhiteSpace(templateFilePath))
            {
                templateFilePath = templateManager.GetDefaultTemplate();
            }

            return templateFilePath;
        }
    }
}
