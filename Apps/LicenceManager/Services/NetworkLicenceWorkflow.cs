/*
 * Keeps the list of configured licence servers, numbers them by position, and writes that list
 * back to the licence configuration. It also runs a three-stage check per server (ping, then TCP
 * connect, then feature availability) and writes a translated status into each entry. A failed
 * stage marks the later stages as skipped. CheckFeatureAcrossServers separately walks a server
 * list and stops at the first server that reports a feature as available.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services {
    /// <summary>
    /// UI-independent workflow for network licensing: configured servers, priority numbering,
    /// ping, TCP connection test, and feature availability checks.
    /// </summary>
    internal sealed class NetworkLicenceWorkflow(LicenseService licenseService) {
        private readonly LicenseService _licenseService = licenseService;

        /// <summary>
        /// Position in this collection is the server's priority: it is what RefreshServerPriorities
        /// numbers and what SyncServersToConfiguration persists.
        /// </summary>
        public ObservableCollection<ServerEntry> ConfiguredServers { get; } = [];

        public void LoadConfiguredServers() {
            ConfiguredServers.Clear();
            // A missing configuration yields an empty list, so the loop does not run. That is why
            // the null-forgiving access inside it cannot hit a null configuration.
            var servers = _licenseService.LicenseConfiguration?.NetworkServers ?? [];
            foreach (string t in servers) {
                if (!string.IsNullOrEmpty(t)) {
                    ConfiguredServers.Add(new ServerEntry(t, _licenseService.LicenseConfiguration!.GetKeyDescription(t)));
                }
            }

            // Numbering starts at 1, so three loaded servers get priorities 1, 2 and 3 in file
            // order.
            RefreshServerPriorities();
        }

        public void RefreshServerPriorities() {
            for (int i = 0; i < ConfiguredServers.Count; i++) {
                ConfiguredServers[i].Priority = i + 1;
            }
        }

        public void SyncServersToConfiguration() {
            var cfg = _licenseService.LicenseConfiguration;
            if (cfg is null) {
                return;
            }

            // The collection's current order becomes the stored order, so reordering entries and
            // then syncing changes which server comes first.
            cfg.NetworkServers = ConfiguredServers.Select(server => server.Name).ToList();
            cfg.EnsureNetworkModeIfServersExist();

            cfg.SaveConfiguration("");
            // The service's mode list is recopied from the configuration after the save.
            _licenseService.LicenseModes = [.. cfg.LicenceModes];
        }

        public async Task RunAllChecksForAllEntriesAsync(System.Collections.Generic.IReadOnlyCollection<LicenceInfoViewModel> licences, Action<string> updateBusyOverlayDetail)
        {
            // A snapshot is iterated because the awaits yield control, and a change to the
            // observable collection during a live foreach would throw.
            foreach (var entry in ConfiguredServers.ToList()) {
                await RunAllChecksForEntryAsync(entry, licences, updateBusyOverlayDetail);
            }
        }

        public async Task RunAllChecksForEntryAsync(ServerEntry entry, System.Collections.Generic.IReadOnlyCollection<LicenceInfoViewModel> licences, Action<string> updateBusyOverlayDetail)
        {
            // Each stage's result gates the next one, so a failed ping leaves both the connection
            // and licence statuses as skipped.
            updateBusyOverlayDetail(TranslationManager.Translate("OverlayCheckingServer", entry.Name));
            bool pingPassed = await RunPingForEntryAsync(entry);
            bool connectionPassed = await RunConnectionTestForEntryAsync(entry, pingPassed);
            await RunLicenceCheckForEntryAsync(entry, licences, connectionPassed);
        }

        public (LicenseCheckResult result, FeatureInfo info) CheckFeatureAcrossServers(string featureName, string version, System.Collections.Generic.IReadOnlyCollection<string> configuredServers)
        {
            // The default covers an empty server list. If every server throws, the caller gets
            // NotAvailable with a FeatureInfo that carries only the name.
            var (result, info) = (LicenseCheckResult.NotAvailable, new FeatureInfo { Name = featureName });
            foreach (string serverName in configuredServers) {
                try {
                    (result, info) = _licenseService.CheckForLicenseAvailabilityOnServer(featureName, serverName, version);
                    // Otherwise the last non-throwing server's result is kept. For example,
                    // NotAvailable from server A followed by an exception on B returns A's result.
                    if (result == LicenseCheckResult.Available) {
                        return (result, info);
                    }
                }
                catch (Exception ex) {
                    LicenseLogger.LicenseLog.Debug($"Network availability check failed for feature '{featureName}' on server '{serverName}': {ex.Message}");
                }
            }

            return (result, info);
        }

        private async Task<bool> RunPingForEntryAsync(ServerEntry entry) {
            // When ping is disabled in settings, the stage counts as passed, so the connection
            // test still runs.
            if ((_licenseService.LicenseConfiguration?.DisablePingCheck ?? false)) {
                entry.PingStatus = TranslationManager.Translate("StatusDisabledInSettings");
                return true;
            }

            entry.PingStatus = "…";
            // Ping.Send blocks for up to 5000 ms, so it runs on the thread pool. Any exception,
            // such as an unresolvable name, counts as a failure.
            bool passed = await Task.Run(() => {
                try {
                    using var ping = new System.Net.NetworkInformation.Ping();
                    var reply = ping.Send(entry.Name, 5000);
                    return reply.Status == System.Net.NetworkInformation.IPStatus.Success;
                }
                catch {
                    return false;
                }
            });
            entry.PingStatus = passed ? TranslationManager.Translate("StatusOk") : TranslationManager.Translate("StatusFailed");
            return passed;
        }

        private async Task<bool> RunConnectionTestForEntryAsync(ServerEntry entry, bool pingPassed)
        {
            if (!pingPassed) {
                entry.ConnectionTestStatus = TranslationManager.Translate("StatusSkipped");
                return false;
            }

            // Port 5093 is used only when there is no configuration at all.
            int port = _licenseService.LicenseConfiguration?.NetworkServerPort ?? 5093;
            entry.ConnectionTestStatus = TranslationManager.Translate("StatusCheckingPleaseWait");
            bool passed = await Task.Run(() => {
                try {
                    using var client = new TcpClient();
                    var connectResult = client.BeginConnect(entry.Name, port, null, null);
                    // The connect is bounded by a 5000 ms wait. On timeout the method returns
                    // false, and disposing the client abandons the attempt.
                    bool success = connectResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(5000));
                    if (!success) {
                        return false;
                    }

                    // EndConnect throws if the connection was refused, and the catch below turns
                    // that into false.
                    client.EndConnect(connectResult);
                    return true;
                }
                catch {
                    return false;
                }
            });
            entry.ConnectionTestStatus = passed ? TranslationManager.Translate("StatusOk") : TranslationManager.Translate("StatusFailed");
            return passed;
        }

        private async Task RunLicenceCheckForEntryAsync(ServerEntry entry, System.Collections.Generic.IReadOnlyCollection<LicenceInfoViewModel> licences, bool connectionPassed)
        {
            if (!connectionPassed) {
                entry.LicenceCheckStatus = TranslationManager.Translate("StatusSkipped");
                return;
            }

            // Features shared by several products are queried once.
            var allFeatures = licences.SelectMany(product => product.FeatureNames).Distinct().ToList();
            if (allFeatures.Count == 0) {
                entry.LicenceCheckStatus = TranslationManager.Translate("StatusNoFeaturesConfigured");
                return;
            }

            var featuresToCheck = GetFeaturesToCheck(allFeatures);
            entry.LicenceCheckStatus = TranslationManager.Translate("StatusCheckingPleaseWait");
            // Availability checks are synchronous calls, so the whole loop runs off the calling
            // thread.
            bool anyFound = await Task.Run(() => IsAnyFeatureAvailable(entry.Name, featuresToCheck));
            entry.LicenceCheckStatus = anyFound
                ? TranslationManager.Translate("StatusOk")
                : TranslationManager.Translate("StatusFailed");
        }

        private IReadOnlyCollection<string> GetFeaturesToCheck(List<string> allFeatures) {
            // If ACTIVATION_VALIDATION is among the features, only it is queried, and the rest of
            // the list is ignored.
            if (allFeatures.Contains("ACTIVATION_VALIDATION")) {
                return ["ACTIVATION_VALIDATION"];
            }

            return allFeatures;
        }

        /// <summary>
        /// Returns true on the first available feature. A feature whose check throws is logged and
        /// the next one is tried, and false comes back only when none reports Available.
        /// </summary>
        private bool IsAnyFeatureAvailable(string serverName, IReadOnlyCollection<string> features) {
            foreach (string feature in features) {
                try {
                    var (result, _) = _licenseService.CheckForLicenseAvailabilityOnServer(feature, serverName, "");
                    if (result == LicenseCheckResult.Available) {
                        return true;
                    }
                }
                catch (Exception ex) {
                    LicenseLogger.LicenseLog.Debug($"Licence check failed for feature '{feature}' on server '{serverName}': {ex.Message}");
                }
            }

            return false;
        }
    }
}
