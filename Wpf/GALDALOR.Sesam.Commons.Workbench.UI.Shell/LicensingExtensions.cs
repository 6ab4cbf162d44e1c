/*
 * Decides which licences the application runs with at startup and occupies them through the
 * entitlement service, exiting with code 1 when that fails. Keys come from the command line when
 * given. Otherwise saved preferences are reused if they are all still available, or the user picks
 * keys in a selection dialog after every configured key has been checked under a time limit.
 * Errors become ApplicationExceptions that the leasing method catches in one place. There they are
 * shown in a message box when messages are allowed, always logged, and followed by an exit
 * request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System.Windows;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

internal static class LicensingExtensions
{
    private const int DefaultLicenceCheckTimeoutMs = 15_000;
    private const string TimeOutMessage = "Connection to the licence server timed out. Please check your network connection and try again. \r\n" +
                                          "If the issue persists, contact support for assistance.";

    /// <summary>
    /// Message boxes are suppressed both in headless mode and when the command line requests batch
    /// mode; command-line licence keys are passed through unchanged.
    /// </summary>
    internal static bool LeaseSelectedLicences(this IContainerAdapter containerAdapter, bool headlessMode = false)
    {
        var commandLine = CommandLineExtensions.GetCommandLineResult();
        var showMessages = !headlessMode && !commandLine.RunsInBatchMode();
        return LeaseSelectedLicences(containerAdapter, commandLine.Licences, showMessages, headlessMode);
    }

    internal static bool LeaseSelectedLicences(this IContainerAdapter containerAdapter, string[] commandlineLicences, bool showWarningMessages, bool headlessMode = false)
    {
        var appService = containerAdapter.Resolve<IApplicationService>();
        // Returns before resolving anything else if an exit is already under way.
        if (appService.IsExiting()) return false;
        var entitlementService = containerAdapter.Resolve<IEntitlementService>();
        var preferencesService = containerAdapter.Resolve<IPreferencesService>();
        try
        {
            var licencesToUse = ResolveLicencesToUse(containerAdapter, commandlineLicences, headlessMode);

            if (licencesToUse.Count == 0)
            {
                Trace.WriteLine("Licence check: No licences selected! Application will exit.");
                appService.RequestExit(1);
                return false;
            }
            // Runs after the empty-list exit above, so in practice it only asks the entitlement
            // service whether the chosen keys together can unlock the application.
            PreValidateSelectedLicences(entitlementService, licencesToUse);
            bool isSuccess = true;
            var warningMessages = new System.Text.StringBuilder();
            // Every key is occupied even after one fails, so all warnings are collected into one
            // message; with keys A and B where only B is unavailable, A is still occupied, B's
            // warning is shown, and the result is false with an exit request.
            foreach (var key in licencesToUse)
            {
                var checkedLicence = entitlementService.OccupyLicence(key, true);
                if (!string.IsNullOrWhiteSpace(checkedLicence.WarningMessage)) warningMessages.AppendLine(checkedLicence.WarningMessage);
                isSuccess = isSuccess && checkedLicence.IsAvailable;
            }
            var messages = warningMessages.ToString();
            if (messages.Length > 0) HandleLicenceMessage(showWarningMessages, messages, MessageBoxIcon.Warning, containerAdapter, headlessMode);
            if (isSuccess == false)
            {
                appService.RequestExit(1);
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            // Any failure, including a licence-server timeout or a dialog error, clears the
            // show-on-startup preference before reporting and requesting exit.
            preferencesService.SetShowLicencesDialogOnStartup(false);
            HandleLicenceMessage(showWarningMessages, ex.Message, MessageBoxIcon.Error, containerAdapter, headlessMode);
            appService.RequestExit(1);
            return false;
        }
    }

    /// <summary>
    /// The log entry is written whether or not a message box is shown; headless callers pass true
    /// for forceConsoleOutput.
    /// </summary>
    private static void HandleLicenceMessage(bool showMessageBox, string message, MessageBoxIcon icon, IContainerAdapter containerAdapter, bool forceConsoleOutput = false)
    {
        if (showMessageBox)
        {
            var messageBoxService = containerAdapter.Resolve<IMessageBoxService>();
            var productName = containerAdapter.Resolve<IApplicationConstants>().ProductFolderName + " - Licence Check";
            // The main window, when it exists, becomes the owner of the message box.
            var owner = Application.Current?.MainWindow;
            messageBoxService?.Show(message, productName, MessageBoxButtons.OK, icon, owner);
        }

        var appConstants = containerAdapter.Resolve<IApplicationConstants>();
        LicenceLogger.WriteError(message, appConstants.ProductFolderName, PreferenceDefaults.DefaultWorkspaceFolder, forceConsoleOutput);
    }

    private static List<string> ResolveLicencesToUse(IContainerAdapter containerAdapter,
        string[] commandLineLicences, bool headlessMode = false)
    {
        // Command-line keys win outright: no availability check, no dialog and no preference
        // update happen on this path.
        if (commandLineLicences?.Length > 0) return commandLineLicences.ToList();

        var entitlementService = containerAdapter.Resolve<IEntitlementService>();
        var preferencesService = containerAdapter.Resolve<IPreferencesService>();
        
        bool showDialogOnStartup = preferencesService.GetShowLicencesDialogOnStartup();
        List<string> previousLicences = preferencesService.GetUsedLicences();

        var allConfigLicences = entitlementService.GetExtensionLicences().ToList();
        var registeredLicenceInfos = CheckLicencesWithTimeout(entitlementService, allConfigLicences, DefaultLicenceCheckTimeoutMs);
        var availableLicences = registeredLicenceInfos.Where(l => l.IsAvailable).Select(l => l.LicenceKey).ToList();

        var availableCount = previousLicences.Count;
        // Saved keys are reused silently only when the dialog is switched off and every saved key
        // is available; e.g. saved A,B with available A,B,C returns A,B, but if B is unavailable
        // the dialog is shown instead.
        if (showDialogOnStartup == false && availableCount > 0 && previousLicences.All(savedLicence => availableLicences.Contains(savedLicence)))
        {
            return previousLicences;
        }

        // Headless mode never opens the dialog and returns the saved list as is, even when it is
        // empty or holds unavailable keys.
        if (headlessMode) return previousLicences;

        // An unreachable licence server is detected from the warning text of any checked key and
        // reported as a timeout.
        if (registeredLicenceInfos.Any(l => l.WarningMessage?.Contains("NetworkServerUnreachable") ?? false))
        {
            throw new ApplicationException(TimeOutMessage);
        }

        if (availableLicences.Count == 0)
        {
            throw new ApplicationException(entitlementService?.GetNoLicencesAvailableMessage());
        }
        // The dialog also lists unavailable keys, together with their warnings and warning levels.
        return GetSelectedLicensesFromDialog(previousLicences, registeredLicenceInfos, containerAdapter);
    }

    private static List<string> GetSelectedLicensesFromDialog(
        List<string> savedLicenses,
        List<LicenceInfo> registeredLicenceInfos,
        IContainerAdapter containerAdapter)
    {
        var dialogService = containerAdapter.Resolve<IDialogService>();
        var preferencesService = containerAdapter.Resolve<IPreferencesService>();

        // With nothing saved yet, every entry starts selected; otherwise only the previously saved
        // keys do.
        bool hasNoLicencesSaved = savedLicenses.Count == 0;

        var licenceEntries = registeredLicenceInfos
            .OrderBy(l => l.LicenceKey)
            .Select(l => new LicenceEntry(l.LicenceKey, l.IsAvailable, l.WarningMessage, hasNoLicencesSaved || savedLicenses.Contains(l.LicenceKey), l.WarningLevel))
            .ToList();

        var vm = dialogService?.ShowDialog<LicenceSelectionViewModel>(
            viewModelInitializer: vm => vm.AddLicenses(licenceEntries));
        // Returns focus to the main window once the modal dialog closes.
        Application.Current?.MainWindow?.Activate();

        var selectedLicences = vm?.SelectedLicenceKeys.ToList() ?? new List<string>();
        // A cancelled dialog or an empty selection yields an empty list, which makes the caller
        // request exit with code 1.
        if (selectedLicences.Count == 0 || vm is not { DialogResult: DialogResult.OK })
        {
            preferencesService.SetShowLicencesDialogOnStartup(false);
            return new List<string>();
        }

        preferencesService.SetUsedLicences(selectedLicences);
        // Stores the dialog's DoNotShowAgain value as the show-on-startup preference.
        preferencesService.SetShowLicencesDialogOnStartup(vm?.DoNotShowAgain ?? false);
        return selectedLicences;
    }

    private static void PreValidateSelectedLicences(IEntitlementService entitlementService, List<string> licenceKeys)
    {
        if(licenceKeys.Count < 1)
            throw new ApplicationException("Invalid license keys were specified.");

        if (entitlementService.CanUnlock(licenceKeys) == false)
            throw new ApplicationException("Invalid license keys were provided to unlock the application: " + string.Join(", ", licenceKeys));
    }

    /// <summary>
    /// Checks each key in turn on a worker thread and gives up after timeoutMs; a timeout, whether
    /// by the wait or by cancellation, surfaces as an ApplicationException carrying the timeout
    /// message.
    /// </summary>
    private static List<LicenceInfo> CheckLicencesWithTimeout(IEntitlementService entitlementService, List<string> licenceKeys, int timeoutMs)
    {
        // The token cancels after the same delay that the wait below uses; it is only observed
        // between keys, so a CheckLicence call already running is not interrupted.
        using var timeoutCts = new CancellationTokenSource(timeoutMs);
        var token = timeoutCts.Token;
        try
        {
            var task = Task.Run(() =>
            {
                var registeredLicenceInfos = new List<LicenceInfo>();
                foreach (var key in licenceKeys)
                {
                    token.ThrowIfCancellationRequested();
                    var checkedLicence = entitlementService.CheckLicence(key);
                    registeredLicenceInfos.Add(checkedLicence);
                }
                return registeredLicenceInfos;
            }, token);
            // The wait returns false when the deadline passes before the task finishes, and the
            // method then throws without waiting for the worker.
            if (!task.Wait(timeoutMs))
            {
                throw new ApplicationException(TimeOutMessage);
            }
            return task.Result;
        }
        catch (AggregateException ex) when (ex.InnerException is OperationCanceledException)
        {
            throw new ApplicationException(TimeOutMessage, ex);
        }
        catch (OperationCanceledException ex)
        {
            throw new ApplicationException(TimeOutMessage, ex);
        }
    }
}
