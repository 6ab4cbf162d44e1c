using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using com.sntl.licensing;
using MELVENIX.One.Licensing.Thales.DTO;
using MELVENIX.One.Licensing.Thales.Enums;
using Polly;
using Serilog;
using System.Management;
using static MELVENIX.One.Licensing.Thales.Enums.LicenseSharingId;
using Attribute = com.sntl.licensing.Attribute;

namespace MELVENIX.One.Licensing.Thales;

public class LicenseService : ILicenseService
{
    /// <summary>
    /// Number of passes over the server list made by LoginWithInterlacedServers and
    /// CheckAvailabilityAcrossNetworkServers; with 4 rounds there are at most 3 randomized waits
    /// between them.
    /// </summary>
    private const int InterlacedMaximumNetworkServerRounds = 4;

    private string licenseFilePath;
    private string logFilePath;
    private LogLevel logLevel;
    private bool loggingEnabled;
    private bool thalesLoggingEnabled;
    private bool logToConsole;
    /// <summary>
    /// Runtime list of network servers in try order. EnsureRuntimeNetworkServersConfigured
    /// refreshes it from LicenseConfiguration.NetworkServers, and ConfigureNetworkServer replaces
    /// it with a single entry.
    /// </summary>
    private List<string> networkServers = [];
    /// <summary>
    /// First server, or empty when the list is empty; the single-server paths (cached Network
    /// context, sync, CheckForLicenseAvailabilityForNetworkMode) use only this entry.
    /// </summary>
    private string networkServer => networkServers.Count > 0 ? networkServers[0] : string.Empty;
    /// <summary>
    /// Cached context for the primary effective mode. GetAppContext creates it lazily and
    /// ConfigureLicensingInternal recreates it; it is set to null when the network server list
    /// changes while Network is primary.
    /// </summary>
    private ApplicationContext applicationContext;
    /// <summary>
    /// Per-mode context cache used by GetAppContextForMode and GetLeaseCompatibleAppContext;
    /// CreateAppContextsForAllModes reseeds it with only the primary context after each
    /// configuration.
    /// </summary>
    private readonly Dictionary<LicenseMode, ApplicationContext> _appContexts = new();
    /// <summary>
    /// Configured modes in priority order. The initial [Unset] makes ConfigureLicensingInternal
    /// return early and makes a login throw LicenseModeNotSet.
    /// </summary>
    private List<LicenseMode> _licenseModes = [LicenseMode.Unset];
    /// <summary>
    /// Temporary override of LicenseModes used by lease synchronization and the remote-session
    /// fallback. Null means the configured list applies; ConfigureLicensing, ConfigureLicenseMode
    /// and the LicenseModes setter reset it to null.
    /// </summary>
    private List<LicenseMode>? _effectiveLicenseModes;
    /// <summary>
    /// Per-instance cache of the vendor usage string, built on the first GetVendorUsageData call
    /// and reused for every later login.
    /// </summary>
    private string _cachedVendorUsageData;
    /// <summary>
    /// Held by login, logout, availability checks and session-metadata lookups, so these calls on
    /// one instance run one at a time over the shared contexts and _sessionMetadata.
    /// </summary>
    private readonly object _loginLock = new();
    /// <summary>
    /// Passed into the retry strategies built by BuildRetryPipeline; SetRetryMessageCallback
    /// rebuilds the pipelines so that a new callback takes effect.
    /// </summary>
    private Action<string> _retryMessageCallback;
    private Action<int> _syncProgressCallback;
    private Action<SyncProgressInfo> _syncProgressDetailCallback;
    /// <summary>
    /// True when the last configuration found a sync due and left the SCP config file enabled;
    /// LogIn reads it to decide on the fast local-only retry.
    /// </summary>
    private bool _configuredWithSyncThisSession;
    /// <summary>
    /// Metadata keyed by LoginSession.GetHashCode(). TrackSession adds entries and UntrackSession
    /// removes them, so two sessions with the same hash share one entry.
    /// </summary>
    private readonly Dictionary<int, SessionMetadata> _sessionMetadata = new();
    /// <summary>
    /// Static and volatile: the server that last succeeded is shared by all instances and read
    /// fresh by GetServersOrderedByLastKnownGood.
    /// </summary>
    private static volatile string _lastKnownGoodServer;
    /// <summary>
    /// Built by BuildRetryPipeline and ConfigureLicenseLogging. _retryPipeline is the default for
    /// logins, logout, sync polling and non-Cloud availability checks;
    /// _singleNetworkAttemptPipeline is used per server during rotation; _cloudModePipeline only
    /// serves Cloud availability checks through GetPipelineForMode.
    /// </summary>
    private ResiliencePipelineBuilder _resiliencePipelineBuilder;
    private ResiliencePipeline _retryPipeline;
    private ResiliencePipeline _singleNetworkAttemptPipeline;
    private ResiliencePipeline _cloudModePipeline;
    /// <summary>
    /// Static cache of resolved customer data by entitlement id. Only successful lookups are
    /// stored, so failures are retried on the next call.
    /// </summary>
    private static readonly Dictionary<string, (string Name, string Identifier)> _customerDataCache = new();
    /// <summary>
    /// Static map from server name to the UTC time it was marked unreachable, with names compared
    /// case-insensitively; an entry counts as cooldown for 120 seconds, as IsServerInCooldown
    /// enforces.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, DateTime> _serverCooldowns = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Set by SetLicenceConfigurationAndLicenceMode. Most steps check it for null before use, but
    /// ConfigureStandaloneLeaseSyncAndScp requires it to be present.
    /// </summary>
    public LicenseConfiguration LicenseConfiguration { get; private set; }

    /// <summary>
    /// The primary mode is the first configured mode. Assigning replaces the whole list with one
    /// mode, and through the LicenseModes setter that also drops any effective-mode override.
    /// </summary>
    public LicenseMode LicenseMode
    {
        get => LicenseModes.Count > 0 ? LicenseModes[0] : LicenseMode.Unset;
        set => LicenseModes = [value];
    }

    public List<LicenseMode> LicenseModes
    {
        get => _licenseModes;
        // Clearing the override here keeps EffectiveLicenseModes from returning a list computed
        // for the old configuration.
        set
        {
            _licenseModes = value;
            _effectiveLicenseModes = null;
        }
    }

    /// <summary>
    /// Modes actually used by configuration, login and availability checks: the override when it is
    /// set, otherwise LicenseModes. Example: LicenseModes [Lease, Network] with a remote-session
    /// fallback active gives [Network].
    /// </summary>
    private IReadOnlyList<LicenseMode> EffectiveLicenseModes => _effectiveLicenseModes ?? LicenseModes;
    private LicenseMode EffectiveLicenseMode => EffectiveLicenseModes.Count > 0 ? EffectiveLicenseModes[0] : LicenseMode.Unset;
    /// <summary>
    /// Chooses between process id and user name as the second part of the vendor-defined sharing id
    /// in CreateAppContextForMode.
    /// </summary>
    public LicenseSharingId LicenseSharingId { get; set; }
    /// <summary>
    /// Used by HandleLoginRetry. With WaitForLicense on, a seat shortage in Cloud or Network mode
    /// is retried without a count limit, and WaitRetryFrequency is passed to Thread.Sleep between
    /// attempts.
    /// </summary>
    public bool WaitForLicense { get; set; }
    public int WaitRetryFrequency { get; set; }
    /// <summary>
    /// Forces the sync-due path in ConfigureStandaloneLeaseSyncAndScp and turns off the fast
    /// local-only retry in LogIn.
    /// </summary>
    public bool DoSynchronizeLicences { get; set; }
    /// <summary>
    /// Enables the ping and port reachability checks in ConfigureNetworkServer.
    /// </summary>
    public bool IsDesktopTool { get; set; }
    /// <summary>
    /// Last part of the vendor usage data. It is read only once per instance because the result is
    /// cached.
    /// </summary>
    public string ProductVersion { get; set; }

    /// <summary>
    /// Public entry point. It drops any override so the configured modes apply, then hands native
    /// licensing exceptions to HandleLicensingConfigurationException. That handler may switch to a
    /// remote-session fallback, ignore one status, or rethrow a parsed LicensingException.
    /// </summary>
    public void ConfigureLicensing()
    {
        _effectiveLicenseModes = null;

        try
        {
            ConfigureLicensingInternal();
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            HandleLicensingConfigurationException(ex);
        }
    }

    /// <summary>
    /// Runs configuration with only Lease or Standalone effective, so that the device-locked
    /// context exists for a sync. The previous override is restored in finally, even when
    /// GetConfiguredLeaseCompatibleMode throws InvalidOperationException.
    /// </summary>
    internal void ConfigureLicensingForLeaseSynchronization()
    {
        var originalEffectiveLicenseModes = _effectiveLicenseModes;
        try
        {
            _effectiveLicenseModes = [GetConfiguredLeaseCompatibleMode()];
            ConfigureLicensingInternal();
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            HandleLicensingConfigurationException(ex);
        }
        finally
        {
            _effectiveLicenseModes = originalEffectiveLicenseModes;
        }
    }

    /// <summary>
    /// Lease wins over Standalone when both are configured, whatever their order in LicenseModes.
    /// Example: [Network, Standalone, Lease] returns Lease; [Network] alone throws.
    /// </summary>
    internal LicenseMode GetConfiguredLeaseCompatibleMode()
    {
        if (LicenseModes.Contains(LicenseMode.Lease))
        {
            return LicenseMode.Lease;
        }

        if (LicenseModes.Contains(LicenseMode.Standalone))
        {
            return LicenseMode.Standalone;
        }

        throw new InvalidOperationException("Cannot synchronize a device-locked licence because neither Lease nor Standalone mode is configured.");
    }

    /// <summary>
    /// Order matters here. Logging is set up first because its result gates native tracing, and
    /// Unset stops before any runtime call. The server list is refreshed before contexts are built,
    /// cleanup runs before configure, and the primary context is recreated last so that it uses the
    /// new settings.
    /// </summary>
    private void ConfigureLicensingInternal()
    {
        var loggingDirectoryExists = ConfigureLogging();
        if (EffectiveLicenseMode == LicenseMode.Unset)
        {
            return;
        }
        EnsureRuntimeNetworkServersConfigured();

        // The attribute collects runtime settings. configure is called only when at least one
        // setting was made, and the using declaration disposes the attribute afterwards.
        using var attrConfigure = new Attribute();
        var directory = Path.GetDirectoryName(licenseFilePath)?.ExpandHomeDirectory();
        var attributeSet = ConfigureLicenseAttributes(attrConfigure, directory, loggingDirectoryExists);

        // Cleanup is timed and logged at Debug. CleanupLicensingRuntime(Action) logs and swallows
        // any failure, so configuration continues.
        var cleanupStopwatch = Stopwatch.StartNew();
        CleanupLicensingRuntime();
        cleanupStopwatch.Stop();
        LicenseLogger.Log.Debug("LicensingAPI.cleanup() took {elapsedMilliseconds} ms", cleanupStopwatch.ElapsedMilliseconds);

        // May add config_scp_use_config_file=no and set attributeSet through the ref parameter, so
        // it must run before the attributeSet check below.
        ConfigureStandaloneLeaseSyncAndScp(attrConfigure, ref attributeSet);

        if (attributeSet)
        {
            LicensingAPI.configure(attrConfigure);
        }

        // recreate: true discards the old primary context. CreateAppContextsForAllModes then
        // clears the per-mode cache and stores only this context under the primary mode.
        GetAppContext(true);
        CreateAppContextsForAllModes();
    }

    /// <summary>
    /// Takes the cleanup as a delegate so that the log-and-continue behaviour is separate from the
    /// native call; any exception becomes a warning.
    /// </summary>
    internal static void CleanupLicensingRuntime(Action cleanup)
    {
        try
        {
            cleanup();
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Warning(ex, "LicensingAPI.cleanup() failed; continuing with licensing configuration");
        }
    }

    private static void CleanupLicensingRuntime()
    {
        CleanupLicensingRuntime(LicensingAPI.cleanup);
    }

    /// <summary>
    /// Returns whether any attribute was set. The licence file path is passed only when the path is
    /// set, its directory exists, and Unset or Lease is effective. Native tracing needs
    /// thalesLoggingEnabled and an existing log directory.
    /// </summary>
    private bool ConfigureLicenseAttributes(Attribute attrConfigure, string directory, bool loggingDirectoryExists)
    {
        var attributeSet = false;

        if (!string.IsNullOrEmpty(licenseFilePath) && !string.IsNullOrEmpty(directory) && Directory.Exists(directory) && EffectiveLicenseModes.Any(mode => mode == LicenseMode.Unset || mode == LicenseMode.Lease))
        {
            attrConfigure.set("config_lservrc_file", licenseFilePath.ExpandHomeDirectory());
            attributeSet = true;
        }

        if (thalesLoggingEnabled && loggingDirectoryExists)
        {
            // Debug maps to function-level tracing; every other level maps to error-only tracing.
            var thalesTraceLevel = logLevel == LogLevel.Debug ? "trace_function" : "trace_error";
            attrConfigure.set("config_trace_level", thalesTraceLevel);
            attrConfigure.set("config_trace_writer_file", logFilePath.ExpandHomeDirectory());
            attributeSet = true;
        }

        return attributeSet;
    }

    /// <summary>
    /// Status codes 210088 and 210234 go to the remote-session fallback. Status 210132, logged as
    /// the client library being already initialized, is only logged, and any other status is logged
    /// and rethrown as a parsed LicensingException.
    /// </summary>
    private void HandleLicensingConfigurationException(com.sntl.licensing.LicensingException ex)
    {
        if (ex.getStatusCode() == 210088 || ex.getStatusCode() == 210234)
        {
            HandleRemoteSessionConfigurationException(ex);
        }
        else if (ex.getStatusCode() == 210132)
        {
            LicenseLogger.Log.Warning(
                "ConfigureLicensing skipped: client library already initialized (status {errorCode}).",
                ex.getStatusCode());
        }
        else
        {
            LicenseLogger.Log.Error("ConfigureLicensing failed with licensing exception {ex}", ex);

            throw CreateParsedLicensingException(ex, "Failed to configure licensing");
        }
    }

    /// <summary>
    /// Tries to continue without device-locked modes; if no mode remains, or that configuration
    /// fails too, it throws RemoteSessionException.
    /// </summary>
    private void HandleRemoteSessionConfigurationException(com.sntl.licensing.LicensingException ex)
    {
        LicenseLogger.Log.Error("Feature not available error code found {errorCode} in xml", ex.getStatusCode());

        if (TryConfigureWithoutDeviceLockedModes())
        {
            LicenseLogger.Log.Warning(
                "Device-locked licensing is unavailable in this remote session; continuing with runtime modes: [{modes}]",
                string.Join(", ", EffectiveLicenseModes));
            return;
        }

        throw new RemoteSessionException();
    }

    /// <summary>
    /// Sets the override to the configured modes minus Lease and Unset, clears all cached contexts
    /// and reconfigures. If either exception type is raised, the previous override is restored and
    /// the caches are cleared again, so no context built for the failed attempt stays cached.
    /// Example: [Lease, Cloud] retries with [Cloud]; [Lease] alone returns false without
    /// reconfiguring.
    /// </summary>
    private bool TryConfigureWithoutDeviceLockedModes()
    {
        var fallbackLicenseModes = ExcludeDeviceLockedModes(LicenseModes);
        if (fallbackLicenseModes.Count == 0)
        {
            return false;
        }

        var originalEffectiveLicenseModes = _effectiveLicenseModes;
        _effectiveLicenseModes = fallbackLicenseModes;
        _appContexts.Clear();
        applicationContext = null;

        try
        {
            ConfigureLicensingInternal();
            return true;
        }
        catch (com.sntl.licensing.LicensingException fallbackException)
        {
            _effectiveLicenseModes = originalEffectiveLicenseModes;
            _appContexts.Clear();
            applicationContext = null;

            LicenseLogger.Log.Warning(fallbackException, "Unable to configure non-device-locked modes for the remote session");
            return false;
        }
        catch (LicensingException fallbackException)
        {
            _effectiveLicenseModes = originalEffectiveLicenseModes;
            _appContexts.Clear();
            applicationContext = null;

            LicenseLogger.Log.Warning(fallbackException, "Fallback to runtime modes failed");
            return false;
        }
    }

    /// <summary>
    /// Example: [Unset, Lease, Standalone, Network] gives [Standalone, Network]; Standalone is
    /// kept.
    /// </summary>
    internal static List<LicenseMode> ExcludeDeviceLockedModes(IEnumerable<LicenseMode> modes)
    {
        return [.. modes.Where(mode => mode != LicenseMode.Lease && mode != LicenseMode.Unset)];
    }

    /// <summary>
    /// Called only after a sync has passed all of its checks. SaveConfiguration("") persists the
    /// new timestamp; without a configuration nothing is stored.
    /// </summary>
    private void SetLastLicenceSynchToUtcNow()
    {
        if (LicenseConfiguration != null)
        {
            LicenseConfiguration.LastLicenceSynch = DateTime.UtcNow;
            LicenseConfiguration.SaveConfiguration("");
        }
    }

    /// <summary>
    /// Trims LicenseConfiguration.NetworkServers and drops blank entries, then replaces the runtime
    /// list only when it differs in content or order, ignoring case. A null configured list leaves
    /// the current list, such as one set by ConfigureNetworkServer, untouched. Example: [" a ", "",
    /// "B"] against runtime ["A", "b"] counts as equal and changes nothing, while ["b", "a"]
    /// differs by order and invalidates the cached network contexts.
    /// </summary>
    private void EnsureRuntimeNetworkServersConfigured()
    {
        var configuredServers = LicenseConfiguration?.NetworkServers;
        if (configuredServers is null)
        {
            return;
        }

        var normalizedServers = configuredServers
            .Where(server => !string.IsNullOrWhiteSpace(server))
            .Select(server => server.Trim())
            .ToList();

        if (networkServers.SequenceEqual(normalizedServers, StringComparer.OrdinalIgnoreCase))
        {
            return;
        }

        networkServers = normalizedServers;
        InvalidateNetworkAppContextCache();
    }

    /// <summary>
    /// Cached network contexts target a specific contact server, so they are dropped when the list
    /// changes. The primary context is cleared only when Network is the primary effective mode, and
    /// the log line is written only if something was actually removed.
    /// </summary>
    private void InvalidateNetworkAppContextCache()
    {
        var removedModeContext = _appContexts.Remove(LicenseMode.Network);
        var clearedPrimaryContext = false;

        if (EffectiveLicenseMode == LicenseMode.Network && applicationContext is not null)
        {
            applicationContext = null;
            clearedPrimaryContext = true;
        }

        if (!removedModeContext && !clearedPrimaryContext)
        {
            return;
        }

        LicenseLogger.Log.Debug(
            "Invalidated cached network ApplicationContext(s) (mode cache: {removedModeContext}, primary: {clearedPrimaryContext}) after the runtime network server list changed to [{servers}]",
            removedModeContext,
            clearedPrimaryContext,
            string.Join(", ", networkServers));
    }

    /// <summary>
    /// Applies only when the primary effective mode is Unset or Lease. A sync counts as due when
    /// DoSynchronizeLicences is set or at least one day has passed since LastLicenceSynch; example:
    /// a last sync 30 hours ago gives 1.25 days, so a sync is due. LicenseConfiguration must be
    /// non-null here.
    /// </summary>
    private void ConfigureStandaloneLeaseSyncAndScp(Attribute attrConfigure, ref bool attributeSet)
    {
        if (EffectiveLicenseMode != LicenseMode.Unset && EffectiveLicenseMode != LicenseMode.Lease)
        {
            return;
        }

        var daysSinceLastSynch = (DateTime.UtcNow - LicenseConfiguration!.LastLicenceSynch).TotalDays;
        var syncDue = DoSynchronizeLicences || daysSinceLastSynch >= 1;

        if (syncDue)
        {
            LicenseLogger.Log.Information(
                "ConfigureLicensing: SCP synchronization required; mode={mode}, configuredModes={modes}, configPath={configPath}, configEnvironment={configEnvironment}, registrationTokenPresent={registrationTokenPresent}",
                EffectiveLicenseMode,
                string.Join(",", EffectiveLicenseModes),
                ScpConfigFileUtils.ScpConfigPath,
                Environment.GetEnvironmentVariable("SCP_CONFIG_FILEPATH_DNVAS") ?? string.Empty,
                !string.IsNullOrWhiteSpace(ScpConfigFileUtils.GetCloudConnectRegistrationToken()));

            HandleSyncDueConfiguration(daysSinceLastSynch);
        }
        else
        {
            HandleNoSyncConfiguration(attrConfigure, ref attributeSet);
        }
    }

    /// <summary>
    /// Leaves the SCP config file setting untouched and records that this configuration included a
    /// sync; LogIn later uses that flag to reconfigure to the fast path. The day count is only
    /// logged.
    /// </summary>
    private void HandleSyncDueConfiguration(double daysSinceLastSynch)
    {
        _configuredWithSyncThisSession = true;
        LicenseLogger.Log.Information(
            "ConfigureLicensing: licence sync is due (DoSynchronizeLicences={doSync}, daysSinceLastSynch={days:0.##}, DaysBetweenLicenceSynch={interval}); leaving SCP config file enabled for this login.",
            DoSynchronizeLicences,
            daysSinceLastSynch,
            1);
    }

    /// <summary>
    /// Disables use of the SCP config file only when Cloud is not effective. With Cloud present,
    /// neither the attribute nor _configuredWithSyncThisSession changes.
    /// </summary>
    private void HandleNoSyncConfiguration(Attribute attrConfigure, ref bool attributeSet)
    {
        if (!EffectiveLicenseModes.Contains(LicenseMode.Cloud))
        {
            _configuredWithSyncThisSession = false;
            LicenseLogger.Log.Information(
                "ConfigureLicensing: disabling SCP config file for local-only device-locked login; mode={mode}, configuredModes={modes}, configPath={configPath}",
                EffectiveLicenseMode,
                string.Join(",", EffectiveLicenseModes),
                ScpConfigFileUtils.ScpConfigPath);

            attrConfigure.set("config_scp_use_config_file", "no");
            attributeSet = true;
        }
    }

    /// <summary>
    /// Empty when logFilePath has no directory. The two lookups below pick the newest matching file
    /// in that directory for rotation.
    /// </summary>
    private string LogDirectory => Path.GetDirectoryName(logFilePath) ?? "";
    private string DotNetLogFilePath => FileUtils.GetNewestFile(LogDirectory, "LicenceComponentLogs-*.log");
    private string NativeLogFilePath => FileUtils.GetNewestFile(LogDirectory, "NativeLicenceComponentLogs.log");

    /// <summary>
    /// Rotates the configured, .NET and native log files before building a new Serilog logger. It
    /// returns whether the log directory exists, which ConfigureLicenseAttributes needs before
    /// enabling native tracing.
    /// </summary>
    private bool ConfigureLogging()
    {
        LicenseLogger.RotateLogFile(logFilePath, LicenseLogger.MaxLogFileSizeMb, LicenseLogger.LogFileRetentionDays);
        LicenseLogger.RotateLogFile(DotNetLogFilePath, LicenseLogger.MaxLogFileSizeMb, LicenseLogger.LogFileRetentionDays);
        LicenseLogger.RotateLogFile(NativeLogFilePath, LicenseLogger.MaxLogFileSizeMb, LicenseLogger.LogFileRetentionDays);

        var loggerConfig = new LoggerConfiguration();
        LicenseLogger.UseApplicationConfiguredLogging = !loggingEnabled;
        // The expanded path is stored back into logFilePath, so the later steps in this method use
        // the expanded form.
        logFilePath = logFilePath.ExpandHomeDirectory();
        var directory = Path.GetDirectoryName(logFilePath);
        var directoryExists = !string.IsNullOrEmpty(directory) && Directory.Exists(directory);
        if (loggingEnabled && directoryExists)
        {
            // With daily rolling, Serilog inserts the date as yyyyMMdd before the extension. That
            // gives LicenceComponentLogs-yyyyMMdd.log, the name that GetComponentLogFilePath
            // builds and DotNetLogFilePath searches for.
            var logFile = Path.Combine(directory!, "LicenceComponentLogs-.log");
            loggerConfig = loggerConfig.WriteTo.File(logFile, rollingInterval: RollingInterval.Day, fileSizeLimitBytes: 1024 * 1024 * 1024, shared: true, rollOnFileSizeLimit: false, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", retainedFileCountLimit: LicenseLogger.MaxLogFileCount, retainedFileTimeLimit: TimeSpan.FromDays(LicenseLogger.LogFileRetentionDays));

            // Levels other than these four leave Serilog's default minimum level of Information.
            if (logLevel == LogLevel.Debug)
            {
                loggerConfig = loggerConfig.MinimumLevel.Debug();
            }
            else if (logLevel == LogLevel.Information)
            {
                loggerConfig = loggerConfig.MinimumLevel.Information();
            }
            else if (logLevel == LogLevel.Warning)
            {
                loggerConfig = loggerConfig.MinimumLevel.Warning();
            }
            else if (logLevel == LogLevel.Error)
            {
                loggerConfig = loggerConfig.MinimumLevel.Error();
            }

            LicenseLogger.Log.Information("Logging to file configured: {logFilePath} with retention: {retentionDays} days, max {maxFileCount} files", logFilePath, LicenseLogger.LogFileRetentionDays, LicenseLogger.MaxLogFileCount);
        }

        // Console output is independent of the file sink and of the directory check.
        if (logToConsole)
        {
            loggerConfig = loggerConfig.WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}");
        }

        // The logger is replaced on each configuration, so settings changed through
        // ConfigureLicenseLogging take effect only here.
        LicenseLogger.LicenseLog = loggerConfig.CreateLogger();
        return directoryExists;
    }

    /// <summary>
    /// Desktop tools first check reachability: a ping with a 5000 ms timeout unless
    /// DisablePingCheck is true, then a TCP connect to the port with 5000 ms. Either failure throws
    /// NetworkServerUnreachable; other callers skip both checks. The runtime list then becomes this
    /// single server and licensing is reconfigured. ConfigureLicensing refreshes the list from a
    /// non-null LicenseConfiguration.NetworkServers, so a differing configured list replaces this
    /// entry again.
    /// </summary>
    public void ConfigureNetworkServer(string privateNetworkServer, int port = 5093)
    {
        if (string.IsNullOrWhiteSpace(privateNetworkServer))
        {
            LicenseLogger.Log.Debug("No network server specified, skipping network server configuration");
            return;
        }

        privateNetworkServer = privateNetworkServer.Trim();

        if (IsDesktopTool)
        {
            if (LicenseConfiguration?.DisablePingCheck != true)
            {
                if (!NetworkHelper.PingNetworkServer(privateNetworkServer, 5000))
                {
                    var errorMessage = TranslationService.Translate("NetworkServerNotReachablePing", privateNetworkServer);
                    LicenseLogger.Log.Error(errorMessage, privateNetworkServer);
                    throw new LicensingException(errorMessage, LicensingErrorCode.NetworkServerUnreachable);
                }
            }
            else
            {
                LicenseLogger.Log.Information("Ping check disabled by configuration, skipping network server ping test");
            }
            if (!NetworkHelper.TestNetworkServerConnection(privateNetworkServer, port, 5000))
            {
                var errorMessage = TranslationService.Translate("NetworkServerNotReachablePort", privateNetworkServer, port.ToString());
                LicenseLogger.Log.Error(errorMessage, privateNetworkServer, port);
                throw new LicensingException(errorMessage, LicensingErrorCode.NetworkServerUnreachable);
            }
        }

        networkServers = [privateNetworkServer];

        if (LicenseConfiguration != null)
        {
            LicenseConfiguration.NetworkServer = privateNetworkServer;
            LicenseConfiguration.NetworkServerPort = port;
        }

        ConfigureLicensing();
    }

    /// <summary>
    /// Defaults are a 30000 ms maximum delay and 6 internal-error retries, and all three pipelines
    /// share the current _retryMessageCallback. The NetworkHelper strategy factories decide which
    /// errors each pipeline retries.
    /// </summary>
    private void BuildRetryPipeline(int? maxRetryDelayMs = null, int? maxloginInternalErrorRetry = null)
    {
        var maxDelay = maxRetryDelayMs ?? 30000;
        var maxLoginInternalErrorRetry = maxloginInternalErrorRetry ?? 6;

        // Primary pipeline with retries
        _resiliencePipelineBuilder = new ResiliencePipelineBuilder()
            .AddRetry(NetworkHelper.CreateRetryStrategy(maxDelay, _retryMessageCallback, maxLoginInternalErrorRetry));
        _retryPipeline = _resiliencePipelineBuilder.Build();

        // Pipeline without network-level retries (for interlaced fallback)
        _singleNetworkAttemptPipeline = new ResiliencePipelineBuilder()
            .AddRetry(NetworkHelper.CreateRetryStrategyWithoutNetworkRetries(maxDelay, _retryMessageCallback, maxLoginInternalErrorRetry))
            .Build();

        // Cloud pipeline
        _cloudModePipeline = new ResiliencePipelineBuilder()
            .AddRetry(NetworkHelper.CreateCloudModeRetryStrategy(maxDelay, _retryMessageCallback, maxLoginInternalErrorRetry))
            .Build();
    }

    /// <summary>
    /// Sets a single mode, mirrors it into the configuration and reconfigures; any multi-mode list
    /// is replaced.
    /// </summary>
    public void ConfigureLicenseMode(LicenseMode mode)
    {
        _effectiveLicenseModes = null;
        LicenseMode = mode;
        if (LicenseConfiguration != null)
        {
            LicenseConfiguration.LicenceMode = mode;
        }

        ConfigureLicensing();
    }

    /// <summary>
    /// Order matters. The configuration and modes load first, then the server list and the logging
    /// and pipeline settings read that configuration, and the last step runs ConfigureLicensing
    /// directly or through ConfigureNetworkServer.
    /// </summary>
    public void ConfigureLicenseModeFromConfigurationFile(string product, bool localDirectoriesOnly = false)
    {
        _effectiveLicenseModes = null;
        SetLicenceConfigurationAndLicenceMode(product, localDirectoriesOnly);
        LoadNetworkServersFromConfiguration(product);
        ConfigureLoadedLicenseSettings();
        ConfigureNetworkModeFromConfiguration();
    }

    /// <summary>
    /// Prefers the NetworkServers list and falls back to the single NetworkServer value; with
    /// neither, the list stays empty.
    /// </summary>
    private void LoadNetworkServersFromConfiguration(string product)
    {
        networkServers = LicenseConfiguration?.NetworkServers?.ToList() ?? [];
        if (networkServers.Count == 0 && !string.IsNullOrEmpty(LicenseConfiguration?.NetworkServer))
        {
            networkServers = [LicenseConfiguration.NetworkServer];
        }

        LicenseLogger.Log.Information("Loaded network servers for {product}: [{servers}]", product, string.Join(", ", networkServers));
    }

    /// <summary>
    /// ConfigureLicenseLogging rebuilds the pipelines with no retry callback and a fixed 6
    /// internal-error retries. BuildRetryPipeline must therefore run afterwards to apply the
    /// configured MaxLoginInternalErrorRetry and the stored callback.
    /// </summary>
    private void ConfigureLoadedLicenseSettings()
    {
        if (LicenseConfiguration != null && !string.IsNullOrEmpty(LicenseConfiguration.LicenseFilePath))
        {
            ConfigureLicensingPathInternal(LicenseConfiguration.LicenseFilePath);
        }

        ConfigureLicenseLogging(LicenseConfiguration?.LoggingEnabled ?? false,
            LicenseConfiguration?.LogFilePath ?? string.Empty,
            LicenseConfiguration?.LogLevel ?? LogLevel.Error,
            LicenseConfiguration?.LogToConsole ?? false,
            LicenseConfiguration?.ThalesLoggingEnabled ?? false,
            LicenseConfiguration?.LogFileRetentionDays ?? 10,
            LicenseConfiguration?.MaxLogFileCount ?? 10,
            LicenseConfiguration?.MaxLogFileSizeMb ?? 5,
            LicenseConfiguration?.DisablePingCheck ?? false,
            LicenseConfiguration?.CheckAllFeaturesForProductAvailability ?? false,
            LicenseConfiguration?.MaxRetryDelayMs ?? 30000,
            LicenseConfiguration?.SortProductListByName ?? false);

        // Rebuild retry pipeline with configuration values
        BuildRetryPipeline(LicenseConfiguration?.MaxRetryDelayMs, LicenseConfiguration?.MaxLoginInternalErrorRetry);
    }

    /// <summary>
    /// Network setup runs only when a NetworkServer is configured and Network is among the modes.
    /// The reachability probe starts on a thread-pool task before ConfigureNetworkServer, so both
    /// overlap. The full server list is then restored over the single entry that
    /// ConfigureNetworkServer set. The probe is awaited so the cooldown map is seeded before any
    /// login uses the servers.
    /// </summary>
    private void ConfigureNetworkModeFromConfiguration()
    {
        if (string.IsNullOrEmpty(LicenseConfiguration?.NetworkServer) ||
            (LicenseMode != LicenseMode.Network && !LicenseModes.Contains(LicenseMode.Network)))
        {
            ConfigureLicensing();
        }
        else
        {
            // Probes the whole configured list when it is present, otherwise only the single
            // server.
            var networkServersToProbe =
                LicenseConfiguration?.NetworkServers is { Count: > 0 } configuredServers
                    ? configuredServers.ToList()
                    : [LicenseConfiguration!.NetworkServer];

            var cooldownProbe = StartNetworkServerCooldownProbe(
                networkServersToProbe,
                LicenseConfiguration!.NetworkServerPort);

            ConfigureNetworkServer(LicenseConfiguration.NetworkServer, LicenseConfiguration.NetworkServerPort);
            networkServers = networkServersToProbe;
            LicenseConfiguration!.NetworkServers = networkServersToProbe;

            // The quick cooldown probe was already started; wait for it before the network servers are used.
            cooldownProbe.GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Builds LicenseConfiguration for the product and takes LicenceModes when it is non-empty,
    /// otherwise the single LicenceMode, validated by ValidateLicenseModes. Any failure is logged
    /// and rethrown as a FileError LicensingException naming the product, with "N/A" for a null
    /// product.
    /// </summary>
    private void SetLicenceConfigurationAndLicenceMode(string product, bool localDirectoriesOnly)
    {
        try
        {
            LicenseConfiguration = new LicenseConfiguration(product, localDirectoriesOnly);

            var configuredLicenseModes = LicenseConfiguration.LicenceModes.Count > 0
                ? LicenseConfiguration.LicenceModes.ToList()
                : [LicenseConfiguration.LicenceMode];

            LicenseModes = MELVENIX.One.Licensing.Thales.LicenseConfiguration.ValidateLicenseModes(configuredLicenseModes);
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error(ex, "Failed to load config");
            var errorMessage = $"Cannot read licence information for product: '{product ?? "N/A"}'. Exception {ex.Message}";
            LicenseLogger.Log.Error(errorMessage);
            throw new LicensingException(errorMessage, LicensingErrorCode.FileError);
        }
    }

    /// <summary>
    /// Public path setter that reconfigures immediately; ConfigureLicensingPathInternal only stores
    /// the path.
    /// </summary>
    public void ConfigureLicensingPath(string filePath)
    {
        ConfigureLicensingPathInternal(filePath);
        ConfigureLicensing();
    }

    /// <summary>
    /// ConfigureLicenseAttributes uses the stored path only when its directory exists and Unset or
    /// Lease is effective.
    /// </summary>
    private void ConfigureLicensingPathInternal(string filePath)
    {
        licenseFilePath = filePath;
        if (LicenseConfiguration != null)
        {
            LicenseConfiguration.LicenseFilePath = licenseFilePath;
        }
    }

    /// <summary>
    /// Stores the settings in fields and LicenseLogger statics, and mirrors them into
    /// LicenseConfiguration when one is present. Nothing reaches the active logger until
    /// ConfigureLogging runs in the next configuration. It also rebuilds all three pipelines with
    /// maxRetryDelayMs, no retry callback and 6 internal-error retries, replacing any built by
    /// BuildRetryPipeline.
    /// </summary>
    public void ConfigureLicenseLogging(bool enabled, string filePath, LogLevel level, bool logToConsole = false, bool thalesEnabled = false, int logRetentionDays = 10, int maxLogFileCount = 10, int maxFileSizeMb = 5, bool disablePingCheck = false, bool checkAllFeaturesForProductAvailability = false, int maxRetryDelayMs = 30000, bool sortProductListByName = false)
    {
        loggingEnabled = enabled;
        thalesLoggingEnabled = thalesEnabled;
        this.logToConsole = logToConsole;
        logFilePath = filePath;
        logLevel = level;

        LicenseLogger.LogFileRetentionDays = logRetentionDays;
        LicenseLogger.MaxLogFileCount = maxLogFileCount;
        LicenseLogger.MaxLogFileSizeMb = maxFileSizeMb;

        if (LicenseConfiguration != null)
        {
            LicenseConfiguration.LoggingEnabled = loggingEnabled;
            LicenseConfiguration.ThalesLoggingEnabled = thalesEnabled;
            LicenseConfiguration.LogFilePath = logFilePath;
            LicenseConfiguration.LogLevel = logLevel;
            LicenseConfiguration.LogToConsole = logToConsole;
            LicenseConfiguration.LogFileRetentionDays = logRetentionDays;
            LicenseConfiguration.MaxLogFileCount = maxLogFileCount;
            LicenseConfiguration.MaxLogFileSizeMb = maxFileSizeMb;
            LicenseConfiguration.DisablePingCheck = disablePingCheck;
            LicenseConfiguration.CheckAllFeaturesForProductAvailability = checkAllFeaturesForProductAvailability;
            LicenseConfiguration.MaxRetryDelayMs = maxRetryDelayMs;
            LicenseConfiguration.SortProductListByName = sortProductListByName;
        }

        _resiliencePipelineBuilder = new ResiliencePipelineBuilder()
            .AddRetry(NetworkHelper.CreateRetryStrategy(maxRetryDelayMs, null, 6));
        _retryPipeline = _resiliencePipelineBuilder.Build();

        // Pipeline without network-level retries for fallback scenarios
        _singleNetworkAttemptPipeline = new ResiliencePipelineBuilder()
            .AddRetry(NetworkHelper.CreateRetryStrategyWithoutNetworkRetries(maxRetryDelayMs, null, 6))
            .Build();

        // Cloud-specific pipeline
        _cloudModePipeline = new ResiliencePipelineBuilder()
            .AddRetry(NetworkHelper.CreateCloudModeRetryStrategy(maxRetryDelayMs, null, 6))
            .Build();
    }

    /// <summary>
    /// Builds today's component log name from local time in yyyyMMdd form, matching the date
    /// Serilog inserts for daily rolling; the file itself is not checked. Returns empty when
    /// logging is off, the path is empty or its directory is missing.
    /// </summary>
    public string GetComponentLogFilePath()
    {
        if (!loggingEnabled || string.IsNullOrEmpty(logFilePath))
        {
            return string.Empty;
        }

        var userDir = Path.GetDirectoryName(logFilePath.ExpandHomeDirectory());
        if (string.IsNullOrEmpty(userDir) || !Directory.Exists(userDir))
        {
            return string.Empty;
        }

        var timeStamp = DateTime.Now.ToString("yyyyMMdd");
        var componentLogFile = Path.Combine(userDir, $"LicenceComponentLogs-{timeStamp}.log");
        return componentLogFile;
    }

    /// <summary>
    /// Returns the configured native trace path, expanded, whenever component logging is on; it
    /// checks neither thalesLoggingEnabled nor whether the file exists.
    /// </summary>
    public string GetThalesLogFilePath()
    {
        if (!loggingEnabled || string.IsNullOrEmpty(logFilePath))
        {
            return string.Empty;
        }

        return logFilePath.ExpandHomeDirectory();
    }

    /// <summary>
    /// Empty unless logging is on and the expanded directory exists.
    /// </summary>
    public string GetLogDirectoryPath()
    {
        if (!loggingEnabled || string.IsNullOrEmpty(logFilePath))
        {
            return string.Empty;
        }

        var userDir = Path.GetDirectoryName(logFilePath.ExpandHomeDirectory());
        if (!string.IsNullOrEmpty(userDir) && Directory.Exists(userDir))
        {
            return userDir;
        }

        return string.Empty;
    }

    public string GetLicenceSupportUrl()
    {
        return LicenseConfiguration?.MyMELVENIXSoftwareLicenseSupport ?? string.Empty;
    }

    /// <summary>
    /// Takes the login lock so that a logout cannot interleave with a login or an availability
    /// check on the same instance.
    /// </summary>
    public void LogOut(LoginSession session)
    {
        lock (_loginLock)
        {
            LogOutInternal(session);
        }
    }

    /// <summary>
    /// Logout runs through the default retry pipeline, and a null session skips both the native
    /// call and untracking. A native failure that escapes the pipeline becomes
    /// LogoutFailedException with the parsed message and status code. In that case the session
    /// stays tracked.
    /// </summary>
    private void LogOutInternal(LoginSession session)
    {
        try
        {
            var (sessionDescription, _) = DescribeSessionAndGetSessionInfo(session);
            LicenseLogger.Log.Information("Logging out of session {session}", sessionDescription);

            _retryPipeline.Execute(() =>
            {
                session?.logout();
            });

            UntrackSession(session);
            LicenseLogger.Log.Information("Logged out of session {session}", sessionDescription);
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            var (_, errorMessage, errorStatusCode) = ExtractErrorMessage(ex);
            throw new LogoutFailedException(errorMessage, errorStatusCode);
        }
    }

    /// <summary>
    /// Converts the release date with DateUtils and reserves one unit.
    /// </summary>
    public LoginSession LogIn(string featureName, DateTime productReleaseDate)
    {
        return LogIn(featureName, DateUtils.DateTimeToProductReleaseDateString(productReleaseDate), 1);
    }

    /// <summary>
    /// After the first login, licensing is reconfigured if this configuration included a due sync,
    /// no sync was forced and Cloud is not effective. If that reconfiguration takes the no-sync
    /// path, which sets the flag to false, the first session is logged out and a second login is
    /// made on the local-only configuration. Otherwise the first session is returned.
    /// </summary>
    public LoginSession LogIn(string featureName, string productReleaseDate = "", int unitsToReserve = 1)
    {
        lock (_loginLock)
        {
            var session = LogInInternal(featureName, productReleaseDate, unitsToReserve);

            if (ShouldRetryWithFastLocalOnlyConfiguration())
            {
                LicenseLogger.Log.Information(
                    "LogIn: sync-for-today completed for feature {featureName}; reconfiguring to fast local-only path and retrying login.",
                    featureName);

                var reconfigureStopwatch = Stopwatch.StartNew();
                ConfigureLicensing();
                reconfigureStopwatch.Stop();
                LicenseLogger.Log.Debug("LogIn: fast-path reconfigure took {elapsedMilliseconds} ms.", reconfigureStopwatch.ElapsedMilliseconds);

                if (!_configuredWithSyncThisSession)
                {
                    LogOutInternal(session);
                    session = LogInInternal(featureName, productReleaseDate, unitsToReserve);
                    LicenseLogger.Log.Information("LogIn: fast local-only login for feature {featureName} succeeded after sync-for-today.", featureName);
                }
            }

            return session;
        }
    }

    /// <summary>
    /// True only when this configuration left the SCP config file enabled for a due sync, the
    /// caller did not force a sync, and Cloud is not effective.
    /// </summary>
    private bool ShouldRetryWithFastLocalOnlyConfiguration()
    {
        return _configuredWithSyncThisSession
               && !DoSynchronizeLicences
               && !EffectiveLicenseModes.Contains(LicenseMode.Cloud);
    }

    /// <summary>
    /// Refreshes the server list, rejects Unset, and hands multi-mode lists to
    /// LoginWithModeFallback. With one mode, a given release date is validated first and may pin a
    /// Network login to the server that passed. An empty date skips validation and leaves
    /// serverName empty.
    /// </summary>
    private LoginSession LogInInternal(string featureName, string productReleaseDate = "", int unitsToReserve = 1)
    {
        LicenseLogger.Log.Debug("Logging in to feature {featureName} with product release date {productReleaseDate}", featureName, productReleaseDate);

        EnsureRuntimeNetworkServersConfigured();

        if (EffectiveLicenseMode == LicenseMode.Unset)
        {
            LicenseLogger.Log.Error("License mode is not set, exiting login method");
            throw new LicensingException("License mode is not set", LicensingErrorCode.LicenseModeNotSet);
        }

        LicenseLogger.Log.Debug("Getting app context");

        if (EffectiveLicenseModes.Count > 1)
        {
            return LoginWithModeFallback(featureName, productReleaseDate, unitsToReserve);
        }

        var serverName = string.Empty;
        if (!string.IsNullOrEmpty(productReleaseDate))
        {
            serverName = ValidateProductReleaseDateForMode(featureName, productReleaseDate, EffectiveLicenseMode);
        }

        return LoginWithServerFallback(featureName, EffectiveLicenseMode, unitsToReserve, serverName, productReleaseDate);
    }

    /// <summary>
    /// validatedServer is captured by both lambdas: the validate step sets it for the current mode
    /// and the login step reads it. It is reset at the start of each mode so that a server from an
    /// earlier mode is not carried over.
    /// </summary>
    private LoginSession LoginWithModeFallback(string featureName, string productReleaseDate, int unitsToReserve)
    {
        string validatedServer = null;
        return LoginWithModeFallback(
            EffectiveLicenseModes,
            mode =>
            {
                validatedServer = null;
                LicenseLogger.Log.Information("Trying login for feature {featureName} via {mode} mode", featureName, mode);
                if (!string.IsNullOrEmpty(productReleaseDate))
                {
                    validatedServer = ValidateProductReleaseDateForMode(featureName, productReleaseDate, mode);
                }
            },
            mode => LoginWithServerFallback(featureName, mode, unitsToReserve, validatedServer, productReleaseDate),
            (mode, exception) =>
            {
                LicenseLogger.Log.Information(
                    "Login for feature {featureName} failed via {mode} mode (error: {error}), trying next mode",
                    featureName, mode, exception.Message);
            });
    }

    /// <summary>
    /// Skips Unset and Unknown, then for each mode runs validate followed by login and returns the
    /// first success. Any exception from either step is recorded, and the next mode is tried. After
    /// the last failure the most recent exception is rethrown. Example: with [Network, Cloud] where
    /// Network throws, onFailure(Network, ex) runs and then Cloud is attempted; with no usable
    /// mode, LoginFailedException with code -1 is thrown.
    /// </summary>
    internal static T LoginWithModeFallback<T>(
        IEnumerable<LicenseMode> modes,
        Action<LicenseMode> validate,
        Func<LicenseMode, T> login,
        Action<LicenseMode, Exception> onFailure = null)
    {
        Exception lastException = null;
        foreach (var mode in modes.Where(mode => mode != LicenseMode.Unset && mode != LicenseMode.Unknown))
        {
            try
            {
                validate(mode);
                return login(mode);
            }
            catch (Exception ex)
            {
                lastException = ex;
                onFailure?.Invoke(mode, ex);
            }
        }

        throw lastException ?? new LoginFailedException("All license modes exhausted", -1);
    }

    /// <summary>
    /// Parses the date first, so an invalid date fails before any runtime call. A disabled feature
    /// or a failed check throws LicenseFeatureNotAvailableException, and an SLA date earlier than
    /// the release date throws LicenseVersionNotHighEnoughException. Returns the server that passed
    /// for Network and null for other modes.
    /// </summary>
    private string ValidateProductReleaseDateForMode(string featureName, string productReleaseDate, LicenseMode mode)
    {
        var parsedProductReleaseDate = DateUtils.ParseDate(productReleaseDate);

        if (IsFeatureDisabledByConfiguration(featureName))
        {
            LicenseLogger.Log.Debug("Feature {featureName} is disabled by configuration", featureName);
            throw new LicenseFeatureNotAvailableException(featureName);
        }

        // validateReleaseDate: true withholds the date from the per-server checks and compares
        // SLAs instead, so with several servers the first one whose SLA is new enough is chosen.
        var (checkResult, featureInfoTuple) = CheckAvailabilityWithServerFallback(featureName, productReleaseDate, mode, validateReleaseDate: true);
        if (checkResult != LicenseCheckResult.Available)
        {
            throw new LicenseFeatureNotAvailableException(featureName);
        }

        ValidateSlaDate(featureName, parsedProductReleaseDate, featureInfoTuple);
        return mode == LicenseMode.Network ? featureInfoTuple.NetworkServer : null;
    }

    /// <summary>
    /// Network with a validated server tries that server first. Network with several servers
    /// rotates through them, and Network with one server uses the cached context and cooldown
    /// logic. Any other mode logs in on its cached per-mode context.
    /// </summary>
    private LoginSession LoginWithServerFallback(string featureName, LicenseMode mode, int unitsToReserve, string validatedServer = null, string productReleaseDate = "")
    {
        if (mode == LicenseMode.Network && !string.IsNullOrEmpty(validatedServer))
        {
            return LoginWithValidatedServerFallback(featureName, unitsToReserve, validatedServer, productReleaseDate);
        }

        if (mode == LicenseMode.Network && networkServers.Count > 1)
        {
            return LoginWithInterlacedServers(featureName, unitsToReserve);
        }

        return mode == LicenseMode.Network
            ? LoginForSingleNetworkServer(featureName, unitsToReserve)
            : LoginForMode(featureName, mode, GetAppContextForMode(mode), unitsToReserve);
    }

    /// <summary>
    /// Tries the validated server once with the single-attempt pipeline. An outage code puts it in
    /// cooldown, a code flagged by ShouldStopServerRotation is rethrown, and other failures fall
    /// through. The remaining servers, in last-known-good order and without cooldown entries, are
    /// each checked for availability and SLA before login. At the end an SLA rejection is rethrown
    /// in preference to the last login failure.
    /// </summary>
    private LoginSession LoginWithValidatedServerFallback(string featureName, int unitsToReserve, string validatedServer, string productReleaseDate)
    {
        LoginFailedException lastException = null;
        try
        {
            return LoginForMode(
                featureName,
                LicenseMode.Network,
                CreateAppContextForMode(LicenseMode.Network, validatedServer),
                unitsToReserve,
                validatedServer,
                _singleNetworkAttemptPipeline);
        }
        catch (LoginFailedException ex)
        {
            lastException = ex;
            if (NetworkHelper.IsNetworkOutageStatusCode(ex.ThalesErrorCode))
            {
                MarkServerUnreachable(validatedServer);
            }
            else if (ShouldStopServerRotation(ex.ThalesErrorCode))
            {
                throw;
            }

            LicenseLogger.Log.Information(
                "Validated network server {server} could not be used for feature {featureName} (error: {error}); trying remaining servers",
                validatedServer, featureName, ex.Message);
        }

        // Contexts are created for every remaining server before cooldown filtering, and the
        // validated server is excluded case-insensitively.
        var serversToTry = GetServersOrderedByLastKnownGood()
            .Where(s => !s.Equals(validatedServer, StringComparison.OrdinalIgnoreCase))
            .Select(server => (Server: server, AppContext: CreateAppContextForMode(LicenseMode.Network, server)))
            .ToList();

        LicenseVersionNotHighEnoughException lastVersionException = null;
        foreach (var (server, appContext) in FilterCooldownServers(serversToTry))
        {
            // Availability is checked without a release date, so only the SLA check below decides
            // whether the version is suitable.
            var (singleCheckResult, singleFeatureInfo) = CheckForLicenseAvailabilityForSingleMode(featureName, string.Empty, LicenseMode.Network, appContext, _singleNetworkAttemptPipeline);
            if (singleCheckResult != LicenseCheckResult.Available)
            {
                if (singleCheckResult == LicenseCheckResult.NetworkServerUnreachable)
                {
                    MarkServerUnreachable(server);
                }
                continue;
            }

            try
            {
                ValidateSlaDate(featureName, DateUtils.ParseDate(productReleaseDate), singleFeatureInfo);
            }
            catch (LicenseVersionNotHighEnoughException versionException)
            {
                lastVersionException = versionException;
                LicenseLogger.Log.Information(
                    "Feature {featureName} available via network server {server}, but its SLA is too old; trying next server",
                    featureName, server);
                continue;
            }

            try
            {
                return LoginForMode(featureName, LicenseMode.Network, appContext, unitsToReserve, server, _singleNetworkAttemptPipeline);
            }
            catch (LoginFailedException ex) when (NetworkHelper.IsNetworkOutageStatusCode(ex.ThalesErrorCode))
            {
                // Mark server as unreachable and continue trying other servers during network outage
                lastException = ex;
                MarkServerUnreachable(server);
                continue;
            }
            catch (LoginFailedException ex)
            {
                lastException = ex;
                if (ShouldStopServerRotation(ex.ThalesErrorCode))
                {
                    throw;
                }

                LicenseLogger.Log.Information(
                    "Feature not available or transient login error from server {server} (error: {error}), trying next server", server, ex.Message);
            }
        }

        if (lastVersionException != null)
        {
            throw lastVersionException;
        }

        throw lastException ?? new LoginFailedException("All validated network servers exhausted", -1);
    }

    /// <summary>
    /// With one server, a cooldown entry blocks the attempt only when another mode can be tried. In
    /// that case LoginFailedException with 210005, which ClassifyThalesErrorCode maps to
    /// NetworkServerUnreachable, lets mode fallback move on. Without a fallback mode the login is
    /// attempted anyway, and an outage failure marks the server and is rethrown.
    /// </summary>
    private LoginSession LoginForSingleNetworkServer(string featureName, int unitsToReserve)
    {
        if (IsServerInCooldown(networkServer) && HasFallbackModeBesides(LicenseMode.Network))
        {
            LicenseLogger.Log.Information(
                "Skipping login for feature {featureName} via network server {server}: server is in cooldown (known unreachable)",
                featureName, networkServer);
            throw new LoginFailedException(
                $"Network server {networkServer} is currently unreachable (in cooldown)",
                210005);
        }

        try
        {
            return LoginForMode(featureName, LicenseMode.Network, GetAppContextForMode(LicenseMode.Network), unitsToReserve, networkServer);
        }
        catch (LoginFailedException ex) when (NetworkHelper.IsNetworkOutageStatusCode(ex.ThalesErrorCode))
        {
            MarkServerUnreachable(networkServer);
            throw;
        }
    }

    /// <summary>
    /// Stores the current UTC time; a later mark overwrites it and restarts the 120-second window.
    /// </summary>
    private static void MarkServerUnreachable(string server)
    {
        _serverCooldowns[server] = DateTime.UtcNow;
        LicenseLogger.Log.Information(
            "Server {server} marked as unreachable, entering cooldown for {seconds}s",
            server, 120);
    }

    /// <summary>
    /// Quickly probes each network server in parallel with a short connect timeout (2s)
    /// so the cooldown list is seeded before the login rotation begins.
    /// </summary>
    private Task StartNetworkServerCooldownProbe(IEnumerable<string> serversToProbe, int port)
    {
        // Blank entries and localhost are not probed, and duplicates are removed
        // case-insensitively. With nothing left, a completed task is returned, so the caller's
        // wait returns at once.
        var servers = serversToProbe?
            .Where(s => !string.IsNullOrEmpty(s) && !s.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList() ?? [];

        if (servers.Count == 0)
        {
            return Task.CompletedTask;
        }

        return Task.Run(() => ProbeNetworkServers(servers, port));
    }

    /// <summary>
    /// Each server gets a 2000 ms TCP connect test in parallel. Failures seed the static cooldown
    /// map and successes clear any entry, so a server that has recovered since an earlier run is
    /// tried again.
    /// </summary>
    private void ProbeNetworkServers(List<string> servers, int port)
    {
        LicenseLogger.Log.Information(
            "Running server reachability check for {count} network server(s) on port {port}",
            servers.Count, port);

        Parallel.ForEach(servers, server =>
        {
            if (!NetworkHelper.TestNetworkServerConnection(server, port, 2000))
            {
                LicenseLogger.Log.Warning(
                    "Server reachability check: network server {server} is unreachable on port {port}, seeding cooldown",
                    server, port);
                MarkServerUnreachable(server);
            }
            else
            {
                ClearServerCooldown(server);
            }
        });
    }

    /// <summary>
    /// Logs only when an entry was actually removed.
    /// </summary>
    private static void ClearServerCooldown(string server)
    {
        if (_serverCooldowns.TryRemove(server, out _))
        {
            LicenseLogger.Log.Information(
                "Server {server} cooldown cleared after successful connection",
                server);
        }
    }

    /// <summary>
    /// Example: effective [Network] gives false for Network, [Network, Cloud] gives true, and
    /// [Network, Unset] gives false.
    /// </summary>
    private bool HasFallbackModeBesides(LicenseMode mode)
    {
        return EffectiveLicenseModes.Any(m =>
            m != mode && m != LicenseMode.Unset && m != LicenseMode.Unknown);
    }

    /// <summary>
    /// Expired entries are removed when read. Example: a server marked at time T is in cooldown at
    /// T+119 s, and at T+120 s its entry is removed and false is returned. A server with no entry
    /// is never in cooldown.
    /// </summary>
    internal static bool IsServerInCooldown(string server)
    {
        if (!_serverCooldowns.TryGetValue(server, out var cooldownStarted))
        {
            return false;
        }

        if ((DateTime.UtcNow - cooldownStarted).TotalSeconds >= 120)
        {
            _serverCooldowns.TryRemove(server, out _);
            return false;
        }

        return true;
    }

    /// <summary>
    /// When every server is in cooldown, the full list is returned so that at least one attempt is
    /// made; otherwise the skipped servers are logged and only active ones are returned.
    /// </summary>
    private static List<(string Server, ApplicationContext AppContext)> FilterCooldownServers(
        List<(string Server, ApplicationContext AppContext)> serverContexts)
    {
        var activeServers = serverContexts.Where(sc => !IsServerInCooldown(sc.Server)).ToList();
        if (activeServers.Count == 0)
        {
            LicenseLogger.Log.Information("All servers are in cooldown, trying all servers anyway");
            return serverContexts;
        }

        if (activeServers.Count < serverContexts.Count)
        {
            var skipped = serverContexts.Where(sc => IsServerInCooldown(sc.Server)).Select(sc => sc.Server);
            LicenseLogger.Log.Information(
                "Skipping servers in cooldown: [{servers}]", string.Join(", ", skipped));
        }

        return activeServers;
    }

    /// <summary>
    /// Moves the static last-known-good server to the front when it is in the current list and
    /// keeps the rest in their order. Example: list [a, b, c] with last good b gives [b, a, c],
    /// matched case-insensitively. Otherwise the runtime list itself is returned, not a copy.
    /// </summary>
    private List<string> GetServersOrderedByLastKnownGood()
    {
        var preferred = _lastKnownGoodServer;
        if (string.IsNullOrEmpty(preferred) || !networkServers.Contains(preferred, StringComparer.OrdinalIgnoreCase))
        {
            LicenseLogger.Log.Information(
                "No last known good server set (current: {preferred}), using default order: [{servers}]",
                preferred ?? "<null>", string.Join(", ", networkServers));
            return networkServers;
        }

        var ordered = new List<string> { preferred };
        foreach (var server in networkServers)
        {
            if (!string.Equals(server, preferred, StringComparison.OrdinalIgnoreCase))
            {
                ordered.Add(server);
            }
        }

        LicenseLogger.Log.Information(
            "Reordered servers with last known good server {server} first: [{servers}]",
            preferred, string.Join(", ", ordered));
        return ordered;
    }

    /// <summary>
    /// Rotation continues on network outage codes as NetworkHelper defines them, on the busy status
    /// 210131 and on the feature-not-found status 210018. Any other code stops it. Example: 210018
    /// from one server moves on to the next.
    /// </summary>
    internal static bool ShouldStopServerRotation(int thalesErrorCode)
    {
        return !NetworkHelper.IsNetworkOutageStatusCode(thalesErrorCode)
               && !IsTransientThalesError(thalesErrorCode)
               && !IsFeatureNotAvailableError(thalesErrorCode);
    }

    internal static bool IsTransientThalesError(int thalesErrorCode)
    {
        const int sentinelStatusServerBusy = 210131;
        return thalesErrorCode == sentinelStatusServerBusy;
    }

    internal static bool IsFeatureNotAvailableError(int thalesErrorCode)
    {
        const int sentinelStatusFeatureNotFound = 210018;
        return thalesErrorCode == sentinelStatusFeatureNotFound;
    }

    /// <summary>
    /// The server list is ordered and cooldown-filtered once, before the rounds, and the same list
    /// is reused in every round. Each round tries every server. Between rounds, a delay from
    /// NetworkHelper.CalculateRandomDelayForNetworkOutage is slept on the calling thread, so 4
    /// rounds wait at most 3 times. After all rounds the last login failure is thrown.
    /// </summary>
    private LoginSession LoginWithInterlacedServers(string featureName, int unitsToReserve)
    {
        LoginFailedException lastException = null;
        var serverContexts = FilterCooldownServers(GetServersOrderedByLastKnownGood()
            .Select(server => (Server: server, AppContext: CreateAppContextForMode(LicenseMode.Network, server)))
            .ToList());

        for (var round = 0; round < InterlacedMaximumNetworkServerRounds; round++)
        {
            var loginResult = TryLoginOnServersInRound(featureName, unitsToReserve, serverContexts, round, InterlacedMaximumNetworkServerRounds, ref lastException);
            if (loginResult != null)
            {
                return loginResult;
            }

            if (round + 1 < InterlacedMaximumNetworkServerRounds)
            {
                var delayMs = NetworkHelper.CalculateRandomDelayForNetworkOutage(round + 1, LicenseConfiguration?.MaxRetryDelayMs ?? 30000);
                LicenseLogger.Log.Information(
                    "All {serverCount} servers unreachable in round {round}. Waiting {delay} ms before next round.",
                    networkServers.Count, round + 1, delayMs);
                Thread.Sleep(delayMs);
            }
        }

        throw lastException ?? new LoginFailedException("All network servers exhausted", -1);
    }

    /// <summary>
    /// Returns the first session obtained in this round, after recording that server as last known
    /// good and clearing its cooldown. Returns null when every server failed. lastException is
    /// passed by ref so the caller can rethrow the final failure. Outage errors mark cooldown and
    /// continue; errors flagged by ShouldStopServerRotation are rethrown at once.
    /// </summary>
    private LoginSession TryLoginOnServersInRound(string featureName, int unitsToReserve, List<(string Server, ApplicationContext AppContext)> serverContexts, int round, int maxRounds, ref LoginFailedException lastException)
    {
        foreach (var (server, appContext) in serverContexts)
        {
            try
            {
                LicenseLogger.Log.Information(
                    "Round {round}/{maxRounds}: trying login for feature {featureName} via network server {server}",
                    round + 1, maxRounds, featureName, server);

                var session = LoginForMode(featureName, LicenseMode.Network, appContext, unitsToReserve, server, _singleNetworkAttemptPipeline);

                // Static, so later rotations in any instance start from this server.
                _lastKnownGoodServer = server;
                ClearServerCooldown(server);
                LicenseLogger.Log.Information("Set last known good server to {server} after successful login", server);

                return session;
            }
            catch (LoginFailedException ex)
            {
                lastException = ex;
                if (NetworkHelper.IsNetworkOutageStatusCode(ex.ThalesErrorCode))
                {
                    MarkServerUnreachable(server);
                }
                else if (ShouldStopServerRotation(ex.ThalesErrorCode))
                {
                    LicenseLogger.Log.Information(
                        "Non-network error from server {server} (error: {error}), stopping server rotation", server, ex.Message);
                    throw;
                }

                LicenseLogger.Log.Information(
                    "Feature not available, network outage, or transient error from server {server} (error: {error}), trying next server", server, ex.Message);
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the login attributes once: cached vendor usage data, a serialized identity carrying
    /// the OS user name, and the units to reserve. Each attempt uses a new native LoginSession
    /// executed through the given pipeline, or the default retry pipeline. HandleLoginRetry either
    /// approves another attempt or throws, so the loop ends with a tracked session being returned
    /// or with an exception.
    /// </summary>
    private LoginSession LoginForMode(string featureName, LicenseMode mode, ApplicationContext appContext, int unitsToReserve, string serverName = "", ResiliencePipeline pipeline = null)
    {
        var p = pipeline ?? _retryPipeline;

        LicenseLogger.Log.Information("Creating login session and logging in to feature {featureName} via {mode} mode", featureName, mode);
        var vendorDefinedUsageData = GetVendorUsageData();

        LicenseLogger.Log.Information("Vendor usage data associated with login: " + vendorDefinedUsageData);

        var identityUsername = Environment.UserName;
        var identityAttributeList = new Attribute();
        // Characters the runtime does not accept in the user name are replaced with ".".
        identityAttributeList.set("identity_username", identityUsername.ReplaceUnsupportedThalesCharacters("."));
        var identityString = new Identity(appContext, identityAttributeList).serialize();

        var loginAttribute = new Attribute();
        loginAttribute.set("login_vendor_usage_data", vendorDefinedUsageData);
        loginAttribute.set("login_identity_string", identityString);
        loginAttribute.set("login_units_required", $"{unitsToReserve}");

        // Internal retry loop for FeatureNotAvailable/UsageLimitReached
        var shouldRetry = false;
        // Defaults to 3 extra attempts for FeatureNotAvailable or UsageLimitReached, so at most 4
        // logins are made unless license waiting is active.
        var maxLoginRetry = LicenseConfiguration?.MaxLoginRetry ?? 3;
        var loginAttempt = 0;
        do
        {
            try
            {
                var loginSession = new com.sntl.licensing.LoginSession();
                p.Execute(() =>
                {
                    loginSession.login(appContext, featureName, loginAttribute);
                    LicenseLogger.Log.Information("Logged in to feature " + featureName);
                });
                // Tracking happens only after the pipeline succeeded, so failed attempts leave no
                // metadata.
                TrackSession(loginSession, mode, featureName, serverName);
                return loginSession;
            }
            catch (com.sntl.licensing.LicensingException ex)
            {
                var (errorStatusCode, thalesErrorMessage, thalesErrorCode) = ExtractErrorMessage(ex);
                shouldRetry = HandleLoginRetry(featureName, mode, errorStatusCode, thalesErrorMessage, thalesErrorCode, ref loginAttempt, maxLoginRetry);
            }
        } while (shouldRetry);

        throw new Exception("Unexpected error occurred");
    }

    /// <summary>
    /// With WaitForLicense on, UsageLimitReached in Cloud or Network mode sleeps WaitRetryFrequency
    /// and retries without counting, so it can repeat without limit. Otherwise FeatureNotAvailable
    /// and UsageLimitReached retry while loginRetryCount is below the maximum; example with 3:
    /// counts 1, 2 and 3 retry, and the fourth failure throws. Any other error throws
    /// LoginFailedException with the runtime message and code.
    /// </summary>
    private bool HandleLoginRetry(string featureName, LicenseMode mode, LicensingErrorCode errorStatusCode, string thalesErrorMessage, int thalesErrorCode, ref int loginRetryCount, int maxLoginRetries)
    {
        if (WaitForLicense && errorStatusCode is LicensingErrorCode.UsageLimitReached &&
            (mode == LicenseMode.Cloud || mode == LicenseMode.Network))
        {
            LicenseLogger.Log.Warning($"Login for {featureName} failed due to no seats being available. License waiting is configured, Waiting {WaitRetryFrequency}s to retry login");
            Thread.Sleep(WaitRetryFrequency);
            return true;
        }

        if ((errorStatusCode is LicensingErrorCode.FeatureNotAvailable or LicensingErrorCode.UsageLimitReached) &&
            loginRetryCount < maxLoginRetries)
        {
            loginRetryCount++;
            LicenseLogger.Log.Warning($"Login for {featureName} failed with error {errorStatusCode}. Retry attempt {loginRetryCount} of {maxLoginRetries}");
            Thread.Sleep(WaitRetryFrequency);
            return true;
        }

        throw new LoginFailedException(thalesErrorMessage, thalesErrorCode);
    }

    /// <summary>
    /// Reads the session info XML and delegates the decision. An empty XML, a parse failure or any
    /// other exception yields false rather than an exception.
    /// </summary>
    public bool IsSessionActive(LoginSession session)
    {
        try
        {
            var (description, sessionInfo) = DescribeSessionAndGetSessionInfo(session);
            LicenseLogger.Log.Debug("Session info xml for session {session} is {sessionInfo}", description, sessionInfo);

            if (string.IsNullOrEmpty(sessionInfo))
            {
                throw new InvalidOperationException("Session info XML is empty for session " + description);
            }

            var doc = new XmlDocument();
            doc.LoadXml(sessionInfo);

            return ParseSessionInfoToSeeIfSessionIsStillAlive(description, doc);
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error("Failed to check if session is active for session {session} with exception {ex}", DescribeSessionAndGetSessionInfo(session), ex);
            return false;
        }
    }

    /// <summary>
    /// A session is alive only when sessionInfo/lastErrorStatus parses as 0 and
    /// sessionInfo/keyTimeLeftInSecs parses as a positive integer. Example: status 0 with 300
    /// seconds gives true; status 0 with 0 seconds, a missing node, or a non-zero status gives
    /// false.
    /// </summary>
    internal static bool ParseSessionInfoToSeeIfSessionIsStillAlive(string description, XmlDocument doc)
    {
        LicenseLogger.Log.Debug("Parsing error status for session {session}", description);
        var lastErrorStatusNode = doc.SelectSingleNode("sessionInfo/lastErrorStatus");
        var lastErrorStatus = lastErrorStatusNode?.InnerText;

        LicenseLogger.Log.Debug("Last error status for session {session} is {lastErrorStatus}", description, lastErrorStatus);

        if (!int.TryParse(lastErrorStatus, out var errorStatus) || errorStatus != 0)
        {
            LicenseLogger.Log.Error("Non 0 error status found for session.  Error status for session {session} is {lastErrorStatus}", description, lastErrorStatus);
            return false;
        }

        LicenseLogger.Log.Information("Session is active for session {session}", description);

        var keyLifetimeNode = doc.SelectSingleNode("sessionInfo/keyTimeLeftInSecs");
        var keyLifeTime = keyLifetimeNode?.InnerText;
        LicenseLogger.Log.Debug("Key lifetime for session {session} is {keyLifeTime}", description, keyLifeTime);

        return int.TryParse(keyLifeTime, out var lifeTime) && lifeTime > 0;
    }

    /// <summary>
    /// Uses the primary context. Native errors are parsed into a LicensingException, and any other
    /// exception becomes ThalesError carrying its message.
    /// </summary>
    public string GenerateFingerprint(string lockingCode)
    {
        try
        {
            var appContext = GetAppContext();
            LicenseLogger.Log.Debug("Getting fingerprint information for locking code {lockingCode}", lockingCode);
            var fingerprint = appContext.getInfo(QueryXml.GenerateScopeFingerprintInfo(lockingCode), QueryXml.QueryFingerprintInfo);
            return fingerprint;
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            LicenseLogger.Log.Error("Failed to generate fingerprint with licensing exception {le}", ex);
            throw CreateParsedLicensingException(ex, "Failed to generate fingerprint");
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error("Failed to generate fingerprint with general exception {e}", ex);
            throw new LicensingException("Failed to generate fingerprint: " + ex.Message, LicensingErrorCode.ThalesError);
        }
    }

    /// <summary>
    /// For a normal sync with primary mode Network, a server in cooldown fails fast when another
    /// mode exists. The lease-compatible variant skips that check and uses the Lease or Standalone
    /// context. If the transfer fails to start, the first network server is marked in cooldown, but
    /// only for an outage code in the normal Network case; a parsed LicensingException is then
    /// thrown. Returns the context to poll.
    /// </summary>
    private ApplicationContext StartLicenseSynchronization(bool useLeaseCompatibleAppContext = false)
    {
        LicenseLogger.Log.Debug("Synchronizing licenses");
        if (!useLeaseCompatibleAppContext
            && LicenseMode == LicenseMode.Network
            && IsServerInCooldown(networkServer)
            && HasFallbackModeBesides(LicenseMode.Network))
        {
            LicenseLogger.Log.Information(
                "Skipping licence synchronization: network server {server} is in cooldown (known unreachable)",
                networkServer);
            throw new LicensingException(
                $"Failed to synchronize licences: network server {networkServer} is currently unreachable (in cooldown)",
                LicensingErrorCode.NetworkServerUnreachable);
        }
        var appContext = useLeaseCompatibleAppContext ? GetLeaseCompatibleAppContext() : GetAppContext();
        LicenseLogger.Log.Debug("Starting transfer");
        try
        {
            // The transfer only starts the sync; completion is observed by polling the job info.
            appContext.transfer(QueryXml.TransferActionSync);
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            var (_, thalesErrorMessage, thalesErrorCode) = ExtractErrorMessage(ex);
            LicenseLogger.Log.Error(
                "Failed to start licence synchronization transfer. Sentinel status {thalesErrorCode}: {thalesErrorMessage}",
                thalesErrorCode,
                thalesErrorMessage);
            if (!useLeaseCompatibleAppContext
                && LicenseMode == LicenseMode.Network
                && NetworkHelper.IsNetworkOutageStatusCode(thalesErrorCode))
            {
                MarkServerUnreachable(networkServer);
            }
            throw CreateParsedLicensingException(ex, "Failed to synchronize licences");
        }

        LicenseLogger.Log.Debug("Transfer started");
        return appContext;
    }

    /// <summary>
    /// Plain sync: only the final status is checked, because no entitlement or features are
    /// expected.
    /// </summary>
    public async Task SynchronizeLicensesAsync()
    {
        await SynchronizeLicensesAsync(null, allowMissingExpectedEntitlement: false);
    }

    /// <summary>
    /// Additionally requires the completed job to list the entitlement id.
    /// </summary>
    public async Task SynchronizeLicensesAsync(string expectedEntitlementId)
    {
        await SynchronizeLicensesAsync(expectedEntitlementId, allowMissingExpectedEntitlement: false);
    }

    /// <summary>
    /// Also requires the listed features to be installed; because an entitlement id is given, a
    /// replay of the previous job can be detected.
    /// </summary>
    public async Task SynchronizeLicensesAsync(string expectedEntitlementId, IReadOnlyCollection<string> expectedFeatureNames)
    {
        await SynchronizeLicensesAsync(expectedEntitlementId, allowMissingExpectedEntitlement: false, expectedFeatureNames: expectedFeatureNames);
    }

    /// <summary>
    /// Removal variant: a result with no eid at all is accepted, and the device-locked context is
    /// used.
    /// </summary>
    internal async Task SynchronizeLicensesForRemovalAsync(string expectedEntitlementId)
    {
        await SynchronizeLicensesAsync(expectedEntitlementId, allowMissingExpectedEntitlement: true, useLeaseCompatibleAppContext: true);
    }

    /// <summary>
    /// Captures the previous job identity when an entitlement is expected, starts the transfer,
    /// then polls the latest sync job XML until the status leaves -1 and -2, waiting the configured
    /// interval between polls. The result is then checked for failure status, entitlement, replay
    /// and expected features, in that order. Only then is the sync time saved, followed by a
    /// one-second wait and a permissions update on the SCP config directory.
    /// </summary>
    private async Task SynchronizeLicensesAsync(string expectedEntitlementId, bool allowMissingExpectedEntitlement, bool useLeaseCompatibleAppContext = false, IReadOnlyCollection<string> expectedFeatureNames = null)
    {
        var stopwatch = Stopwatch.StartNew();

        // Capture the latest completed sync job (if any) before starting the new transfer so a stale
        // replay of a previous job can be detected after the transfer. Skipped when no entitlement is expected.
        var previousJobIdentity = string.IsNullOrEmpty(expectedEntitlementId) ? null : TryGetLatestSyncJobIdentity(useLeaseCompatibleAppContext);

        var appContext = StartLicenseSynchronization(useLeaseCompatibleAppContext);
        var status = -1;
        var pollCount = 0;
        var syncLeaseJobInfo = string.Empty;
        Stopwatch resourceLockStopwatch = null;

        do
        {
            pollCount++;

            try
            {
                // The getInfo call runs inside the default retry pipeline; only a resource-lock
                // status escaping it is handled below.
                syncLeaseJobInfo = await _retryPipeline.ExecuteAsync(async _ =>
                {
                    // Yield to avoid blocking the calling thread during the native getInfo() call.
                    await Task.Yield();
                    return appContext.getInfo("<sentinelScope/>", LicensingConstants.SNTL_QUERY_SYNC_LICENSE_JOB_INFO_LATEST);
                });

                LogSyncLeaseJobInfo(syncLeaseJobInfo);
            }
            catch (com.sntl.licensing.LicensingException ex)
            {
                var (_, _, _) = ExtractErrorMessage(ex);
                // SyncLeaseDescription: A required Sentinel resource lock could not be acquired.
                if (ex.getStatusCode() == 210133)
                {
                    // The stopwatch starts at the first lock failure in a run and is reset after
                    // any successful poll, so the 5-minute limit covers only consecutive lock
                    // failures.
                    resourceLockStopwatch ??= Stopwatch.StartNew();
                    ReportSyncResourceLockRetry(pollCount);
                    ThrowIfResourceLockTimeout(resourceLockStopwatch);
                    await Task.Delay(1000);
                    // continue in a do-while jumps to the loop test. status still holds -1 or -2,
                    // or its initial -1, so polling repeats after the one-second wait.
                    continue;
                }

                LicenseLogger.Log.Error("Failed to get Sync Lease Job Info with licensing exception {ex}", ex);
                throw CreateParsedLicensingException(ex, "Failed to get Sync Lease Job Info");
            }

            resourceLockStopwatch = null;

            // ParseSyncLeaseJobInfo throws XmlException on malformed XML and FormatException on a
            // missing or non-numeric statusCode; either one ends the sync.
            status = ParseSyncLeaseJobInfo(syncLeaseJobInfo);

            // -1 and -2 keep the loop polling; any other value ends polling and is judged by
            // ThrowIfSyncFailed.
            if (status is -2 or -1)
            {
                ReportSyncPoll(pollCount, status, ExtractSyncStatusDescription(syncLeaseJobInfo), stopwatch.Elapsed);
                await Task.Delay(GetLicenseSyncPollIntervalMilliseconds());
            }
        }
        while (status is -2 or -1);

        ThrowIfSyncFailed(status, syncLeaseJobInfo);
        ThrowIfSyncResultIsForDifferentEntitlement(
            syncLeaseJobInfo,
            expectedEntitlementId,
            allowMissingExpectedEntitlement);
        // getInfo() returns the most recently completed sync job. If the completed job is the same job
        // observed before the transfer started and it did not deliver the expected features, surface
        // this as an error instead of reporting the replayed prior result.
        ThrowIfSyncResultIsReplayOfPreviousJob(syncLeaseJobInfo, previousJobIdentity, expectedFeatureNames);
        ThrowIfSyncResultDidNotDeliverExpectedFeatures(syncLeaseJobInfo, expectedFeatureNames);

        stopwatch.Stop();
        LicenseLogger.Log.Debug("Elapsed time for '{method}': {elapsed}", nameof(SynchronizeLicensesAsync),
            $"{stopwatch.Elapsed.Hours:00}:{stopwatch.Elapsed.Minutes:00}:{stopwatch.Elapsed.Seconds:00}.{stopwatch.Elapsed.Milliseconds:000}");
        LogSyncCompleted();
        // Saved only after every result check has passed, so a stale or failed sync does not reset
        // the one-day interval used by ConfigureStandaloneLeaseSyncAndScp.
        SetLastLicenceSynchToUtcNow();

        //Wait a second before setting permissions to ensure all files are written
        await Task.Delay(1000);

        //update the file system permissions to allow all users access to the config file written by the sync process
        PermissionUtils.SetAccessToAllFileInFolderForAllUsers(ScpConfigFileUtils.ScpConfigPathDirectory);
    }

    /// <summary>
    /// Passes when no entitlement is expected, when any eid in the XML equals it
    /// case-insensitively, or, for removals, when the XML holds no eid at all. Example: expecting
    /// E1 while the result lists only E2 throws InvalidOperationException; a removal whose result
    /// has no eid elements passes.
    /// </summary>
    private static void ThrowIfSyncResultIsForDifferentEntitlement(
        string syncLeaseJobInfo,
        string expectedEntitlementId,
        bool allowMissingExpectedEntitlement)
    {
        if (string.IsNullOrEmpty(expectedEntitlementId)
            || SyncResultContainsEntitlement(syncLeaseJobInfo, expectedEntitlementId)
            || (allowMissingExpectedEntitlement && !SyncResultContainsAnyEntitlement(syncLeaseJobInfo)))
        {
            return;
        }

        LicenseLogger.Log.Warning(
            "Sentinel returned a completed synchronization job that does not contain expected entitlement {expectedEntitlementId}; treating it as stale",
            expectedEntitlementId);

        throw new InvalidOperationException(
            $"The completed synchronization result did not contain entitlement '{expectedEntitlementId}'.");
    }

    /// <summary>
    /// Blocking variant of the polling loop with the same resource-lock and poll-interval handling.
    /// It always uses the primary context and checks only the final status, with no entitlement,
    /// replay or feature checks.
    /// </summary>
    public void SynchronizeLicenses()
    {
        var stopwatch = Stopwatch.StartNew();
        var appContext = StartLicenseSynchronization();

        var status = -1;
        var pollCount = 0;
        Stopwatch resourceLockStopwatch = null;
        var syncLeaseJobInfo = string.Empty;
        do
        {
            pollCount++;
            try
            {
                syncLeaseJobInfo = _retryPipeline.Execute(() =>
                {
                    return appContext.getInfo("<sentinelScope/>", LicensingConstants.SNTL_QUERY_SYNC_LICENSE_JOB_INFO_LATEST);
                });

                LogSyncLeaseJobInfo(syncLeaseJobInfo);
            }
            catch (com.sntl.licensing.LicensingException ex)
            {
                var (_, _, _) = ExtractErrorMessage(ex);
                // SyncLeaseDescription: A required Sentinel resource lock could not be acquired.
                if (ex.getStatusCode() == 210133)
                {
                    resourceLockStopwatch ??= Stopwatch.StartNew();
                    ReportSyncResourceLockRetry(pollCount);
                    ThrowIfResourceLockTimeout(resourceLockStopwatch);
                    // Thread.Sleep blocks the caller for the lock wait and for each poll interval.
                    Thread.Sleep(1000);
                    continue;
                }

                LicenseLogger.Log.Error("Failed to get Sync Lease Job Info with licensing exception {ex}", ex);

                throw CreateParsedLicensingException(ex, "Failed to get Sync Lease Job Info");
            }

            resourceLockStopwatch = null;
            status = ParseSyncLeaseJobInfo(syncLeaseJobInfo);
            if (status is -2 or -1)
            {
                ReportSyncPoll(pollCount, status, ExtractSyncStatusDescription(syncLeaseJobInfo), stopwatch.Elapsed);
                Thread.Sleep(GetLicenseSyncPollIntervalMilliseconds());
            }
        }
        while (status is -2 or -1);

        ThrowIfSyncFailed(status, syncLeaseJobInfo);

        LogSyncCompleted();
        SetLastLicenceSynchToUtcNow();

        //Wait a second before setting permissions to ensure all files are written
        Thread.Sleep(1000);

        //update the file system permissions to allow all users access to the config file written by the sync process
        PermissionUtils.SetAccessToAllFileInFolderForAllUsers(ScpConfigFileUtils.ScpConfigPathDirectory);
    }

    /// <summary>
    /// Throws TimeoutException once lock failures have lasted 5 minutes; the log notes that the
    /// sync may still be running.
    /// </summary>
    private static void ThrowIfResourceLockTimeout(Stopwatch resourceLockStopwatch)
    {
        if (resourceLockStopwatch.Elapsed >= TimeSpan.FromMinutes(5))
        {
            LicenseLogger.Log.Warning(
                "Licence synchronization is blocked by a Sentinel resource lock for {elapsed}; stopping retries. The synchronization may still be running in the background.",
                resourceLockStopwatch.Elapsed);
            throw new TimeoutException("Licence synchronization is blocked by a Sentinel resource lock.");
        }
    }

    /// <summary>
    /// The interval defaults to 10 seconds, giving 10000 ms. Checked arithmetic throws
    /// OverflowException for values above 2147483 seconds instead of wrapping around.
    /// </summary>
    private int GetLicenseSyncPollIntervalMilliseconds()
    {
        return checked((LicenseConfiguration?.LicenseSyncPollIntervalSeconds ?? 10) * 1000);
    }

    /// <summary>
    /// The job XML is logged at Debug when a progress callback is registered and at Information
    /// otherwise; the helpers below lower their levels by the same rule.
    /// </summary>
    private void LogSyncLeaseJobInfo(string syncLeaseJobInfo)
    {
        if (HasSyncReporter)
        {
            LicenseLogger.Log.Debug("Sync Lease Job Info {syncLeaseJobInfo}", syncLeaseJobInfo);
        }
        else
        {
            LicenseLogger.Log.Information("Sync Lease Job Info {syncLeaseJobInfo}", syncLeaseJobInfo);
        }
    }

    /// <summary>
    /// Invokes the count callback and the detail callback (poll number, elapsed time, status and
    /// description) before logging.
    /// </summary>
    private void ReportSyncPoll(int pollCount, int status, string statusDescription, TimeSpan elapsed)
    {
        _syncProgressCallback?.Invoke(pollCount);
        _syncProgressDetailCallback?.Invoke(new SyncProgressInfo(pollCount, elapsed, status, statusDescription));

        if (HasSyncReporter)
        {
            LicenseLogger.Log.Debug(
                "Sync still in progress after {elapsed} (poll {pollCount}). Status {status}: {statusDescription}",
                FormatElapsed(elapsed), pollCount, status, statusDescription);
        }
        else
        {
            LicenseLogger.Log.Warning(
                "Sync still in progress after {elapsed} (poll {pollCount}). Status {status}: {statusDescription}",
                FormatElapsed(elapsed), pollCount, status, statusDescription);
        }
    }

    /// <summary>
    /// Whole minutes can exceed 59. Example: 75.5 s gives "01:15", and 65 minutes gives "65:00".
    /// </summary>
    private static string FormatElapsed(TimeSpan elapsed)
    {
        return $"{(int)elapsed.TotalMinutes:00}:{elapsed.Seconds:00}";
    }

    private bool HasSyncReporter => _syncProgressCallback != null || _syncProgressDetailCallback != null;

    /// <summary>
    /// Prefers statusDescription, then statusMessage, then a description that
    /// SyncProgressInfo.DescribeStatusCode derives from the parsed status. That last step parses
    /// the XML and can throw on malformed input.
    /// </summary>
    internal static string ExtractSyncStatusDescription(string syncLeaseJobInfo)
    {
        var description = ExtractValueFromXml("statusDescription", syncLeaseJobInfo);
        if (!string.IsNullOrWhiteSpace(description))
        {
            return description;
        }

        var message = ExtractValueFromXml("statusMessage", syncLeaseJobInfo);
        if (!string.IsNullOrWhiteSpace(message))
        {
            return message;
        }

        var status = ParseSyncLeaseJobInfo(syncLeaseJobInfo);
        return SyncProgressInfo.DescribeStatusCode(status);
    }

    /// <summary>
    /// Reports only the poll count, not the details, during lock retries.
    /// </summary>
    private void ReportSyncResourceLockRetry(int pollCount)
    {
        _syncProgressCallback?.Invoke(pollCount);
        if (HasSyncReporter)
        {
            LicenseLogger.Log.Debug("Getting Sync Lease Job information again.  Due to resource lock failure");
        }
        else
        {
            LicenseLogger.Log.Warning("Getting Sync Lease Job information again.  Due to resource lock failure");
        }
    }

    private void LogSyncCompleted()
    {
        if (HasSyncReporter)
        {
            LicenseLogger.Log.Debug("Synchronized licences");
        }
        else
        {
            LicenseLogger.Log.Information("Synchronized licences");
        }
    }

    /// <summary>
    /// Converts the DateTime with DateUtils and delegates to the string overload.
    /// </summary>
    public (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailability(string featureName, DateTime productReleaseDate)
    {
        return CheckForLicenseAvailability(featureName, DateUtils.DateTimeToProductReleaseDateString(productReleaseDate));
    }

    /// <summary>
    /// Locked wrapper. When all seats are in use the check logs in and out through LogInInternal,
    /// not the locking LogIn, while this lock is held.
    /// </summary>
    public (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailability(string featureName, string productReleaseDate = "")
    {
        lock (_loginLock)
        {
            return CheckForLicenseAvailabilityInternal(featureName, productReleaseDate);
        }
    }

    /// <summary>
    /// Checks one named server with a fresh context and the default pipeline, independent of the
    /// configured list. A cooldown entry returns a synthetic unreachable result carrying 210005,
    /// whether or not other modes exist. The outcome updates the cooldown map: available clears the
    /// entry and unreachable sets it.
    /// </summary>
    public (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityOnServer(string featureName, string server, string productReleaseDate = "")
    {
        lock (_loginLock)
        {
            if (IsServerInCooldown(server))
            {
                LicenseLogger.Log.Information(
                    "Skipping availability check for feature {featureName} on server {server}: server is in cooldown (known unreachable)",
                    featureName, server);
                var cooldownResult = new FeatureInfo
                {
                    Name = featureName,
                    Version = productReleaseDate,
                    NetworkServer = server,
                    ErrorStatusCode = LicensingErrorCode.NetworkServerUnreachable,
                    ThalesErrorCode = 210005,
                    ErrorStatusMessage = $"Network server {server} is currently unreachable (in cooldown)"
                };
                return (LicenseCheckResult.NetworkServerUnreachable, cooldownResult);
            }

            var appContext = CreateAppContextForMode(LicenseMode.Network, server);
            var result = CheckForLicenseAvailabilityForSingleMode(featureName, productReleaseDate, LicenseMode.Network, appContext);

            if (result.Item1 == LicenseCheckResult.Available)
            {
                ClearServerCooldown(server);
            }
            else if (result.Item1 == LicenseCheckResult.NetworkServerUnreachable)
            {
                MarkServerUnreachable(server);
            }

            return result;
        }
    }

    /// <summary>
    /// Builds a new Cloud context on each call instead of the cached one, and GetPipelineForMode
    /// then selects the cloud pipeline.
    /// </summary>
    public (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForCloudMode(string featureName, string productReleaseDate = "")
    {
        lock (_loginLock)
        {
            var appContext = CreateAppContextForMode(LicenseMode.Cloud);
            return CheckForLicenseAvailabilityForSingleMode(featureName, productReleaseDate, LicenseMode.Cloud, appContext);
        }
    }

    /// <summary>
    /// Returns NotAvailable without contacting the runtime when neither Unset nor Lease is
    /// effective, as after a remote-session fallback. Otherwise it uses the Lease or Standalone
    /// context and reports an available feature as Lease, whatever the XML said.
    /// </summary>
    public (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForLeaseMode(string featureName, string productReleaseDate = "")
    {
        lock (_loginLock)
        {
            if (!EffectiveLicenseModes.Any(mode => mode == LicenseMode.Unset || mode == LicenseMode.Lease))
            {
                LicenseLogger.Log.Debug(
                    "Skipping lease availability check for feature {featureName} because device-locked modes are not effective in this runtime context",
                    featureName);

                return (LicenseCheckResult.NotAvailable, new FeatureInfo
                {
                    Name = featureName,
                    Version = productReleaseDate,
                    LicenseType = LicenseMode.Lease
                });
            }

            var appContext = GetLeaseCompatibleAppContext();
            var result = CheckForLicenseAvailabilityForSingleMode(featureName, productReleaseDate, LicenseMode.Lease, appContext);

            if (result.Item1 == LicenseCheckResult.Available)
            {
                result.Item2.LicenseType = LicenseMode.Lease;
            }

            return result;
        }
    }

    /// <summary>
    /// Uses only the first network server and stamps it on an available result; this path neither
    /// checks nor updates the cooldown map.
    /// </summary>
    public (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForNetworkMode(string featureName, string productReleaseDate = "")
    {
        lock (_loginLock)
        {
            if (!TryResolveNetworkServerForAvailabilityCheck(featureName, productReleaseDate, out var server, out var noServerResult))
            {
                return noServerResult;
            }

            var appContext = CreateAppContextForMode(LicenseMode.Network, server);
            var result = CheckForLicenseAvailabilityForSingleMode(featureName, productReleaseDate, LicenseMode.Network, appContext);
            if (result.Item1 == LicenseCheckResult.Available)
            {
                result.Item2.LicenseType = LicenseMode.Network;
                result.Item2.NetworkServer = server;
            }

            return result;
        }
    }

    /// <summary>
    /// Returns true with the first server after refreshing the list. With no server it builds a
    /// NetworkServerUnreachable result carrying 210005 and returns false.
    /// </summary>
    internal bool TryResolveNetworkServerForAvailabilityCheck(string featureName, string productReleaseDate, out string server, out (LicenseCheckResult, FeatureInfo) noServerResult)
    {
        EnsureRuntimeNetworkServersConfigured();

        server = networkServer;
        if (!string.IsNullOrWhiteSpace(server))
        {
            noServerResult = default;
            return true;
        }

        LicenseLogger.Log.Warning("Cannot check network license availability because no network server is configured");
        noServerResult = (
            LicenseCheckResult.NetworkServerUnreachable,
            new FeatureInfo
            {
                Name = featureName,
                Version = productReleaseDate,
                ErrorStatusCode = LicensingErrorCode.NetworkServerUnreachable,
                ThalesErrorCode = 210005,
                ErrorStatusMessage = "No network server is configured"
            });

        return false;
    }

    /// <summary>
    /// The server list is refreshed, and the disabled check runs before the mode check, so a
    /// disabled feature is reported even when the mode is Unset; that result carries no feature
    /// name. Several modes are searched in order. A single mode goes through
    /// CheckAvailabilityWithServerFallback with the release date applied directly, and the mode is
    /// stamped on an available result.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityInternal(string featureName, string productReleaseDate = "")
    {
        LicenseLogger.Log.Information($"Checking for license availability for feature '{featureName}' with product release date '{productReleaseDate}'");

        EnsureRuntimeNetworkServersConfigured();

        if (IsFeatureDisabledByConfiguration(featureName))
        {
            LicenseLogger.Log.Debug("Feature {featureName} is disabled by configuration", featureName);
            return (LicenseCheckResult.NotAvailable, new FeatureInfo
            {
                ErrorStatusCode = LicensingErrorCode.FeatureNotAvailable,
                ErrorStatusMessage = "FeatureName has been disabled by configuration"
            });
        }

        if (EffectiveLicenseMode == LicenseMode.Unset)
        {
            LicenseLogger.Log.Error("License mode is not set, exiting check for license availability method.");
            return (LicenseCheckResult.NotAvailable, new FeatureInfo { Name = featureName, Version = productReleaseDate });
        }

        if (EffectiveLicenseModes.Count > 1)
        {
            return CheckAvailabilityAcrossAllModes(featureName, productReleaseDate);
        }

        var result = CheckAvailabilityWithServerFallback(featureName, productReleaseDate, EffectiveLicenseMode, validateReleaseDate: false);
        if (result.Item1 == LicenseCheckResult.Available)
        {
            result.Item2.LicenseType = EffectiveLicenseMode;
        }
        return result;
    }

    /// <summary>
    /// A feature counts as disabled only when every product listing it is disabled. Example: if two
    /// products list F and only one is disabled, the result is false; a feature listed by no
    /// product, or a missing configuration, also gives false.
    /// </summary>
    internal bool IsFeatureDisabledByConfiguration(string featureName)
    {
        if (LicenseConfiguration == null)
        {
            return false;
        }

        LicenseLogger.Log.Debug("Check if feature " + featureName + " is disabled by configuration");
        var matchingProducts = LicenseConfiguration.Products.Where(p => p.FeatureNames.Contains(featureName)).ToList();
        if (matchingProducts.Count != 0)
        {
            return matchingProducts.All(p => p.Disabled);
        }

        return false;
    }

    /// <summary>
    /// Returns the result of the first available mode, with LicenseType set to that mode. Otherwise
    /// it returns the last mode's result, or a NotAvailable default if every mode was Unset or
    /// Unknown.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckAvailabilityAcrossAllModes(string featureName, string productReleaseDate)
    {
        var result = (LicenseCheckResult.NotAvailable, new FeatureInfo { Name = featureName, Version = productReleaseDate });
        foreach (var mode in EffectiveLicenseModes)
        {
            if (mode == LicenseMode.Unset || mode == LicenseMode.Unknown)
            {
                continue;
            }

            LicenseLogger.Log.Information("Trying license mode {mode} for feature {featureName}", mode, featureName);
            result = CheckAvailabilityWithServerFallback(featureName, productReleaseDate, mode, validateReleaseDate: false);
            if (result.Item1 == LicenseCheckResult.Available)
            {
                result.Item2.LicenseType = mode;
                LicenseLogger.Log.Information("Feature {featureName} available via {mode} mode", featureName, mode);
                return result;
            }

            LicenseLogger.Log.Information(
                "Feature {featureName} not available via {mode} mode (result: {result}), trying next mode",
                featureName, mode, result.Item1);
        }

        return result;
    }

    /// <summary>
    /// Non-network modes and a single server take the single-server path. When validateReleaseDate
    /// is true, the date is not passed to the runtime checks, so IsProductReleaseDateTooNew never
    /// rejects. Only the multi-server path then compares SLAs with the original date; on the
    /// single-server path the caller makes that comparison.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckAvailabilityWithServerFallback(string featureName, string productReleaseDate, LicenseMode mode, bool validateReleaseDate = false)
    {
        var effectiveReleaseDate = validateReleaseDate ? string.Empty : productReleaseDate;
        if (mode != LicenseMode.Network || networkServers.Count <= 1)
        {
            return CheckAvailabilityForSingleServer(featureName, effectiveReleaseDate, mode);
        }

        return CheckAvailabilityAcrossNetworkServers(featureName, effectiveReleaseDate, mode, validateReleaseDate, productReleaseDate);
    }

    /// <summary>
    /// LicenseVendorInformation is parsed as the SLA expiry date. An expiry earlier than the
    /// release date throws; an equal date passes.
    /// </summary>
    private static void ValidateSlaDate(string featureName, DateTime parsedProductReleaseDate, FeatureInfo featureInfo)
    {
        var licenceSlaExpiryDate = DateUtils.ParseDate(featureInfo.LicenseVendorInformation);
        if (licenceSlaExpiryDate < parsedProductReleaseDate)
        {
            throw new LicenseVersionNotHighEnoughException(featureName, parsedProductReleaseDate.ToString(CultureInfo.InvariantCulture), licenceSlaExpiryDate.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Returns the check result of the first server whose SLA covers the release date. If all fail,
    /// the last version exception is thrown, and an empty sequence throws
    /// LicenseFeatureNotAvailableException.
    /// </summary>
    internal static T SelectFirstServerWithValidSla<T>(
        string featureName,
        string productReleaseDate,
        IEnumerable<(string Server, T CheckResult, FeatureInfo FeatureInfo)> serverResults)
    {
        var parsedProductReleaseDate = DateUtils.ParseDate(productReleaseDate);
        LicenseVersionNotHighEnoughException lastVersionException = null;

        foreach (var (server, checkResult, featureInfo) in serverResults)
        {
            try
            {
                ValidateSlaDate(featureName, parsedProductReleaseDate, featureInfo);
                return checkResult;
            }
            catch (LicenseVersionNotHighEnoughException ex)
            {
                lastVersionException = ex;
                LicenseLogger.Log.Information(
                    "Feature {featureName} available via network server {server}, but its SLA is too old; trying next server",
                    featureName, server);
            }
        }

        if (lastVersionException != null)
        {
            throw lastVersionException;
        }

        throw new LicenseFeatureNotAvailableException(featureName);
    }

    /// <summary>
    /// Example: with 3 candidate servers, all 3 rejected by SLA and an exception recorded gives
    /// true; 2 of 3 gives false.
    /// </summary>
    internal static bool ShouldStopRetryingAfterSlaValidation(int invalidServerCount, int candidateServerCount, LicenseVersionNotHighEnoughException lastVersionException)
    {
        return invalidServerCount == candidateServerCount && lastVersionException != null;
    }

    /// <summary>
    /// The cooldown shortcut applies only to Network when another mode exists, and returns a
    /// synthetic unreachable result carrying 210005. The real check uses the cached per-mode
    /// context. For Network, an available result is stamped with the server and clears its
    /// cooldown, while an unreachable one marks it.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckAvailabilityForSingleServer(string featureName, string productReleaseDate, LicenseMode mode)
    {
        if (mode == LicenseMode.Network
            && IsServerInCooldown(networkServer)
            && HasFallbackModeBesides(LicenseMode.Network))
        {
            LicenseLogger.Log.Information(
                "Skipping availability check for feature {featureName} via network server {server}: server is in cooldown (known unreachable)",
                featureName, networkServer);
            var cooldownResult = new FeatureInfo
            {
                Name = featureName,
                Version = productReleaseDate,
                NetworkServer = networkServer,
                ErrorStatusCode = LicensingErrorCode.NetworkServerUnreachable,
                ThalesErrorCode = 210005,
                ErrorStatusMessage = $"Network server {networkServer} is currently unreachable (in cooldown)"
            };
            return (LicenseCheckResult.NetworkServerUnreachable, cooldownResult);
        }

        var (checkResult, featureInfo) = CheckForLicenseAvailabilityForSingleMode(featureName, productReleaseDate, mode, GetAppContextForMode(mode));
        if (mode == LicenseMode.Network)
        {
            if (checkResult == LicenseCheckResult.Available)
            {
                featureInfo.NetworkServer = networkServer;
                ClearServerCooldown(networkServer);
            }
            else if (checkResult == LicenseCheckResult.NetworkServerUnreachable)
            {
                MarkServerUnreachable(networkServer);
            }
        }

        return (checkResult, featureInfo);
    }

    /// <summary>
    /// Tries every non-cooldown server in last-known-good order for up to 4 rounds, using the
    /// single-attempt pipeline. The first available server, after an optional SLA check, is stamped
    /// on the result, made last known good, cleared from cooldown and returned. Unreachable servers
    /// are marked, and errors flagged by ShouldStopServerRotation are returned at once. Servers
    /// rejected by SLA are skipped in later rounds, and once all are rejected the last version
    /// exception is thrown without waiting.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckAvailabilityAcrossNetworkServers(string featureName, string productReleaseDate, LicenseMode mode, bool validateReleaseDate = false, string releaseDateForValidation = null)
    {
        var result = (LicenseCheckResult.NotAvailable, new FeatureInfo { Name = featureName, Version = productReleaseDate });
        LicenseVersionNotHighEnoughException lastRejectedFeatureException = null;
        var serversToTry = FilterCooldownServers(GetServersOrderedByLastKnownGood()
            .Select(server => (Server: server, AppContext: CreateAppContextForMode(LicenseMode.Network, server)))
            .ToList());
        var serversRejectedByVersion = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        for (var round = 0; round < InterlacedMaximumNetworkServerRounds; round++)
        {
            foreach (var (server, appContext) in serversToTry)
            {
                if (serversRejectedByVersion.Contains(server))
                {
                    continue;
                }

                LicenseLogger.Log.Information(
                    "Round {round}/{maxRounds}: trying network server {server} for feature {featureName}",
                    round + 1, InterlacedMaximumNetworkServerRounds, server, featureName);

                result = CheckForLicenseAvailabilityForSingleMode(featureName, productReleaseDate, mode, appContext, _singleNetworkAttemptPipeline);
                if (result.Item1 == LicenseCheckResult.Available)
                {
                    if (validateReleaseDate)
                    {
                        result.Item2.NetworkServer = server;
                        try
                        {
                            // Wraps the single server in the list form so that
                            // SelectFirstServerWithValidSla's comparison and exception apply; on
                            // success it returns the same result.
                            result = SelectFirstServerWithValidSla(featureName, releaseDateForValidation ?? productReleaseDate, [(server, result, result.Item2)]);
                        }
                        catch (LicenseVersionNotHighEnoughException versionException)
                        {
                            serversRejectedByVersion.Add(server);
                            lastRejectedFeatureException = versionException;
                            LicenseLogger.Log.Information(
                                "Feature {featureName} available via network server {server}, but its SLA is too old; trying next server",
                                featureName, server);
                            // Replaces the result so that a return after the rounds does not
                            // report this SLA-rejected server as available.
                            result = (LicenseCheckResult.NotAvailable, new FeatureInfo { Name = featureName, Version = productReleaseDate, NetworkServer = server, ErrorStatusMessage = versionException.Message });
                            continue;
                        }
                    }

                    LicenseLogger.Log.Information("Feature {featureName} available via network server {server}", featureName, server);
                    result.Item2.NetworkServer = server;
                    _lastKnownGoodServer = server;
                    ClearServerCooldown(server);
                    LicenseLogger.Log.Information("Set last known good server to {server} after successful login", server);
                    return result;
                }

                if (result.Item1 == LicenseCheckResult.NetworkServerUnreachable)
                {
                    MarkServerUnreachable(server);
                }
                else if (ShouldStopServerRotation(result.Item2.ThalesErrorCode))
                {
                    LicenseLogger.Log.Information(
                        "Non-network error from server {server} (result: {result}), stopping server rotation", server, result.Item1);
                    return result;
                }

                LicenseLogger.Log.Information(
                    "Feature not available or network error from server {server} (thalesError: {thalesError}), trying next server", server, result.Item2.ThalesErrorCode);
            }

            if (ShouldStopRetryingAfterSlaValidation(serversRejectedByVersion.Count, serversToTry.Count, lastRejectedFeatureException))
            {
                throw lastRejectedFeatureException;
            }

            // The wait is skipped after the last round, so 4 rounds sleep at most 3 times.
            if (round + 1 < InterlacedMaximumNetworkServerRounds)
            {
                var delayMs = NetworkHelper.CalculateRandomDelayForNetworkOutage(round + 1, LicenseConfiguration?.MaxRetryDelayMs ?? 30000);
                LicenseLogger.Log.Information(
                    "All {serverCount} servers unreachable in round {round}. Waiting {delay} ms before next round.",
                    networkServers.Count, round + 1, delayMs);
                Thread.Sleep(delayMs);
            }
        }

        if (lastRejectedFeatureException != null)
        {
            throw lastRejectedFeatureException;
        }

        return result;
    }

    /// <summary>
    /// Cloud gets its own pipeline; every other mode uses the default one.
    /// </summary>
    private ResiliencePipeline GetPipelineForMode(LicenseMode mode)
    {
        return mode == LicenseMode.Cloud ? _cloudModePipeline : _retryPipeline;
    }

    /// <summary>
    /// Runs the licence-info query, which fills LicenseVendorInformation, and then the feature-info
    /// query, each through the pipeline. The expiry and release-date checks may end early with
    /// Expired or NotAvailable, and in Cloud or Network mode a full pool triggers a login test.
    /// Native errors are parsed onto the FeatureInfo and mapped to a result; any other exception
    /// gives NotAvailable.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckForLicenseAvailabilityForSingleMode(string featureName, string productReleaseDate, LicenseMode mode, ApplicationContext appContext, ResiliencePipeline pipeline = null)
    {
        pipeline ??= GetPipelineForMode(mode);
        var featureInformation = new FeatureInfo { Name = featureName, Version = productReleaseDate };
        try
        {
            pipeline.Execute(() => GetScopeLicenseInfo(featureName, appContext, featureInformation));
            var (deathTime, activationExpiryTime) = pipeline.Execute(() => GetScopeFeatureInfo(featureName, appContext, featureInformation));

            if (!TrySetAllExpirationDates(productReleaseDate, deathTime, activationExpiryTime, featureInformation, out var checkResult, modeOverride: mode))
            {
                return (checkResult, featureInformation);
            }

            if (IsAllLicensesInUse(mode, featureInformation))
            {
                // If all licences are in use, check whether the current PC holds one
                return CheckIfCurrentPcHoldsLicense(featureName, productReleaseDate, featureInformation);
            }

            return (LicenseCheckResult.Available, featureInformation);
        }
        catch (com.sntl.licensing.LicensingException licensingException)
        {
            var (statusCode, statusMessage, thalesCode) = ExtractErrorMessage(licensingException);
            featureInformation.ErrorStatusCode = statusCode;
            featureInformation.ThalesErrorCode = thalesCode;
            featureInformation.ErrorStatusMessage = statusMessage;

            return MapLicensingExceptionToResult(featureInformation, mode, featureName);
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error("Failed to check for license availability for feature {featureName} with exception {ex}", featureName, ex);
            return (LicenseCheckResult.NotAvailable, featureInformation);
        }
    }

    /// <summary>
    /// The four status codes treated here as network unreachability; ClassifyThalesErrorCode maps
    /// the same four to NetworkServerUnreachable.
    /// </summary>
    internal static bool IsNetworkUnreachableError(int thalesErrorCode)
    {
        return thalesErrorCode is
            210003 or
            210005 or
            210014 or
            214104;
    }

    /// <summary>
    /// A parsed status of 0 counts as available, and unreachable codes give
    /// NetworkServerUnreachable. 210018 and everything else give NotAvailable; 210012 in Cloud mode
    /// is also reclassified as CloudLicenseError with an access-key message. A non-XML message
    /// carries code -1 and also gives NotAvailable.
    /// </summary>
    private static (LicenseCheckResult, FeatureInfo) MapLicensingExceptionToResult(FeatureInfo featureInformation, LicenseMode mode, string featureName)
    {
        if (featureInformation.ThalesErrorCode == 0)
        {
            return (LicenseCheckResult.Available, featureInformation);
        }

        if (IsNetworkUnreachableError(featureInformation.ThalesErrorCode))
        {
            return (LicenseCheckResult.NetworkServerUnreachable, featureInformation);
        }

        if (featureInformation.ThalesErrorCode == 210018)
        {
            return (LicenseCheckResult.NotAvailable, featureInformation);
        }

        if (featureInformation.ThalesErrorCode == 210012 && mode == LicenseMode.Cloud)
        {
            featureInformation.ErrorStatusCode = LicensingErrorCode.CloudLicenseError;
            featureInformation.ErrorStatusMessage = "Cloud license error. The access key may have expired or is invalid.";
            LicenseLogger.Log.Warning("Cloud license internal error (210012) detected for feature {featureName}. This is typically caused by an expired or invalid access key.", featureName);
        }

        return (LicenseCheckResult.NotAvailable, featureInformation);
    }

    /// <summary>
    /// Compares numLicenses with licFromFreePool from the feature XML. Example: 5 and 5 means all
    /// are in use; if both tags are missing they parse as 0 and 0, which also counts as all in use.
    /// </summary>
    private static bool IsAllLicensesInUse(LicenseMode mode, FeatureInfo featureInformation)
    {
        var isCloudOrNetworkMode = mode is LicenseMode.Cloud or LicenseMode.Network;
        return isCloudOrNetworkMode && featureInformation.TotalCloudLicensesAvailable == featureInformation.TotalCloudLicensesInUse;
    }

    /// <summary>
    /// A full login and logout through LogInInternal decides the result. Success means this machine
    /// can still obtain the feature, and the result stays Available. Any exception is swallowed,
    /// and the result becomes UsageLimitReached.
    /// </summary>
    private (LicenseCheckResult, FeatureInfo) CheckIfCurrentPcHoldsLicense(string featureName, string productReleaseDate, FeatureInfo featureInformation)
    {
        try
        {
            var session = LogInInternal(featureName, productReleaseDate);
            LogOutInternal(session);
            return (LicenseCheckResult.Available, featureInformation);
        }
        catch
        {
            LicenseLogger.Log.Warning("Login failed when all licenses in use. None of the licenses are taken out by this PC");
        }

        featureInformation.ErrorStatusCode = LicensingErrorCode.UsageLimitReached;
        featureInformation.ErrorStatusMessage = "All licenses are in use";
        return (LicenseCheckResult.UsageLimitReached, featureInformation);
    }

    /// <summary>
    /// The mode comes from modeOverride, otherwise from the primary configured mode. Sets the full
    /// and lease expiry dates and returns Expired when the lease has passed. It then stores the SLA
    /// date and returns NotAvailable when the release date is newer than it. An unparsable
    /// deathTime skips the lease check.
    /// </summary>
    internal bool TrySetAllExpirationDates(string productReleaseDate, string deathTime, string activationExpiryTime, FeatureInfo featureInformation, out LicenseCheckResult licenceCheckResult, LicenseMode? modeOverride = null)
    {
        var mode = modeOverride ?? LicenseMode;
        var couldGetDeathTime = long.TryParse(deathTime, out var deathTimeLong);

        SetFullExpirationDate(activationExpiryTime, deathTimeLong, couldGetDeathTime, mode, featureInformation);
        if (IsLeaseExpired(deathTimeLong, couldGetDeathTime, featureInformation))
        {
            licenceCheckResult = LicenseCheckResult.Expired;
            return false;
        }

        featureInformation.SlaExpirationDate = DateUtils.ParseDate(featureInformation.LicenseVendorInformation);

        if (IsProductReleaseDateTooNew(productReleaseDate, featureInformation))
        {
            licenceCheckResult = LicenseCheckResult.NotAvailable;
            return false;
        }

        licenceCheckResult = LicenseCheckResult.Available;
        return true;
    }

    /// <summary>
    /// activationExpiryTime wins only in Lease or Standalone mode and only when it parses to a
    /// positive number. Otherwise a parsable deathTime is used, and with neither,
    /// FullExpirationDate is left unchanged.
    /// </summary>
    internal static void SetFullExpirationDate(string activationExpiryTime, long deathTimeLong, bool couldGetDeathTime, LicenseMode effectiveMode, FeatureInfo featureInformation)
    {
        var couldGetActivationExpiryTime = long.TryParse(activationExpiryTime, out var activationExpiryTimeLong) && activationExpiryTimeLong > 0;
        if (couldGetActivationExpiryTime && effectiveMode is LicenseMode.Lease or LicenseMode.Standalone)
        {
            featureInformation.FullExpirationDate = CalculateExpirationDate(activationExpiryTimeLong);
            return;
        }

        if (couldGetDeathTime)
        {
            featureInformation.FullExpirationDate = CalculateExpirationDate(deathTimeLong);
        }
    }

    /// <summary>
    /// A deathTime of 0 or below maps to DateTime.MaxValue and never expires. A past date sets
    /// LicenseExpired with a message and returns true.
    /// </summary>
    internal static bool IsLeaseExpired(long deathTimeLong, bool couldGetDeathTime, FeatureInfo featureInformation)
    {
        if (!couldGetDeathTime)
        {
            return false;
        }

        featureInformation.LeaseExpirationDate = CalculateExpirationDate(deathTimeLong);
        if (featureInformation.LeaseExpirationDate >= DateTime.UtcNow)
        {
            return false;
        }

        featureInformation.ErrorStatusCode = LicensingErrorCode.LicenseExpired;
        featureInformation.ErrorStatusMessage = "License has expired";
        return true;
    }

    /// <summary>
    /// An empty release date never rejects. Example: an SLA expiry one day before the release date
    /// sets LicenseVersionNotHighEnough and returns true, while the same day passes.
    /// </summary>
    internal static bool IsProductReleaseDateTooNew(string productReleaseDate, FeatureInfo featureInformation)
    {
        if (string.IsNullOrEmpty(productReleaseDate))
        {
            return false;
        }

        var parsedProductReleaseDate = DateUtils.ParseDate(productReleaseDate);
        if (featureInformation.SlaExpirationDate >= parsedProductReleaseDate)
        {
            return false;
        }

        featureInformation.ErrorStatusCode = LicensingErrorCode.LicenseVersionNotHighEnough;
        featureInformation.ErrorStatusMessage = "The product release date is too new for the given license.";
        return true;
    }

    /// <summary>
    /// Non-positive values mean no expiry and map to DateTime.MaxValue in UTC; otherwise the value
    /// counts seconds after CommonConstants.UnixEpoch. Example: 86400 gives one day after that
    /// epoch.
    /// </summary>
    internal static DateTime CalculateExpirationDate(long expiryTimeLong) => expiryTimeLong switch
    {
        <= 0 => new DateTime(DateTime.MaxValue.Ticks, DateTimeKind.Utc),
        _ => new DateTime(CommonConstants.UnixEpoch.AddSeconds(expiryTimeLong).Ticks, DateTimeKind.Utc),
    };

    /// <summary>
    /// Runs the feature-info query on the given context through the delegate overload.
    /// </summary>
    internal static (string LicenseDeathTime, string ActivationExpiryTime) GetScopeFeatureInfo(string featureName, ApplicationContext appContext, FeatureInfo featureInformation)
    {
        return GetScopeFeatureInfo(featureName, featureInformation, xml => GetFeatureInfoFromApplicationContext(appContext, xml));
    }
    private static string GetFeatureInfoFromApplicationContext(ApplicationContext appContext, string scopeFeatureInfo)
    {
        return appContext.getInfo(scopeFeatureInfo, LicensingConstants.SNTL_QUERY_FEATURE_INFO_LATEST);
    }

    /// <summary>
    /// Builds the scope query, fetches the XML through the delegate, copies ids, vendor info and
    /// pool counts onto featureInformation, and sets LicenseType. Returns deathTime and
    /// activationExpiryTime for the expiry checks. The delegate form keeps the XML handling
    /// separate from the context query.
    /// </summary>
    internal static (string LicenseDeathTime, string ActivationExpiryTime) GetScopeFeatureInfo(string featureName, FeatureInfo featureInformation, Func<string, string> getFeatureInfoFunc)
    {
        var stopwatch = Stopwatch.StartNew();
        var scopeFeatureInfo = QueryXml.GenerateScopeFeatureInfo(featureName);
        LicenseLogger.Log.Debug("Getting feature information for feature {featureName}", featureName);
        var featureInfoXml = getFeatureInfoFunc(scopeFeatureInfo);
        LicenseLogger.Log.Debug("Feature information for feature {featureName} is {featureInfo}", featureName, featureInfoXml);

        var (licSource, isStandalone, deathTime, activationExpiryTime) = SetFeatureInfoFromFeatureXml(featureInformation, featureInfoXml);

        LicenseLogger.Log.Debug("Feature information for feature {featureName} is {@featureInformation}", featureName, featureInformation);
        SetLicenseType(featureInformation, isStandalone, licSource);

        stopwatch.Stop();
        LicenseLogger.Log.Debug($"*** Time *** GetScopeFeatureInfo for feature {featureName} took {stopwatch.ElapsedMilliseconds}ms");
        return (deathTime, activationExpiryTime);
    }

    /// <summary>
    /// Missing tags give empty strings, and missing or non-numeric counts give 0.
    /// </summary>
    internal static (string LicSource, string IsStandalone, string DeathTime, string ActivationExpiryTime) SetFeatureInfoFromFeatureXml(FeatureInfo featureInformation, string featureInfoXml)
    {
        featureInformation.EntitlementId = ExtractValueFromXml("eid", featureInfoXml);
        featureInformation.ActivationId = ExtractValueFromXml("aid", featureInfoXml);
        featureInformation.PrivateVendorInformation = ExtractValueFromXml("vendorInfo", featureInfoXml);
        featureInformation.PublicVendorInformation = ExtractValueFromXml("plainVendorInfo", featureInfoXml);
        featureInformation.TotalCloudLicensesAvailable = ExtractIntValueFromXml("numLicenses", featureInfoXml);
        featureInformation.TotalCloudLicensesInUse = ExtractIntValueFromXml("licFromFreePool", featureInfoXml);

        var licSource = ExtractValueFromXml("licSource", featureInfoXml);
        var isStandalone = ExtractValueFromXml("isStandalone", featureInfoXml);
        var deathTime = ExtractValueFromXml("deathTime", featureInfoXml);
        var activationExpiryTime = ExtractValueFromXml("activationExpiryTime", featureInfoXml);
        return (licSource, isStandalone, deathTime, activationExpiryTime);
    }

    /// <summary>
    /// Regex match on the first &lt;tag&gt;value&lt;/tag&gt; pair, not XML parsing. The non-greedy
    /// group stops at the first closing tag, a tag with attributes does not match, and '.' does not
    /// cross line breaks, so a value spanning lines yields empty. Escaped entities are returned as
    /// written.
    /// </summary>
    private static string ExtractValueFromXml(string tag, string xml)
    {
        var match = Regex.Match(xml, $"<{tag}>(.*?)</{tag}>");
        return match.Success ? match.Groups[1].Value : string.Empty;
    }

    private static int ExtractIntValueFromXml(string tag, string xml)
    {
        var value = ExtractValueFromXml(tag, xml);
        return int.TryParse(value, out var intValue) ? intValue : 0;
    }

    /// <summary>
    /// isStandalone "0" gives Network, "1" Standalone, "3" Cloud, and anything else Standalone;
    /// licSource "1" then overrides the result to Lease.
    /// </summary>
    internal static void SetLicenseType(FeatureInfo featureInformation, string isStandalone, string licSource)
    {
        featureInformation.LicenseType = isStandalone switch
        {
            "0" => LicenseMode.Network,
            "1" => LicenseMode.Standalone,
            "3" => LicenseMode.Cloud,
            _ => LicenseMode.Standalone
        };

        if (licSource == "1")
        {
            featureInformation.LicenseType = LicenseMode.Lease;
        }
    }

    /// <summary>
    /// Times the licence-info query and fills LicenseVendorInformation. Query errors are logged and
    /// rethrown, so the pipeline and the caller see them.
    /// </summary>
    private static bool GetScopeLicenseInfo(string featureName, ApplicationContext appContext, FeatureInfo featureInformation)
    {
        var stopwatch = Stopwatch.StartNew();
        string licenseInformationXml;
        try
        {
            var scopeLicenseInfo = QueryXml.GenerateScopeLicenseInfo(featureName);
            licenseInformationXml = appContext.getInfo(scopeLicenseInfo, LicensingConstants.SNTL_QUERY_LICENSE_INFO_LATEST);
        }
        catch (Exception ex)
        {
            stopwatch.Stop();
            LicenseLogger.Log.Error($"*** Time *** GetScopeLicenseInfo Exception: " + ex.Message);
            throw;
        }

        stopwatch.Stop();
        LicenseLogger.Log.Debug($"*** Time *** GetScopeLicenseInfo for feature {featureName} took {stopwatch.ElapsedMilliseconds}ms");
        return GetLicenseVendorInformationFromFeatureInfoXml(licenseInformationXml, featureName, featureInformation);
    }

    /// <summary>
    /// Returns false and leaves LicenseVendorInformation unchanged when the XML is empty or has no
    /// licenseVendorInfo value.
    /// </summary>
    internal static bool GetLicenseVendorInformationFromFeatureInfoXml(string featureInfoXml, string featureName, FeatureInfo featureInformation)
    {
        if (string.IsNullOrEmpty(featureInfoXml))
        {
            LicenseLogger.Log.Warning("License information retrieval failed for feature {featureName}", featureName);
            return false; // License is not available
        }

        LicenseLogger.Log.Information("License information for feature {featureName} is {licenseInfo}", featureName, featureInfoXml);
        var licenseVendorInfo = ExtractValueFromXml("licenseVendorInfo", featureInfoXml);
        if (!string.IsNullOrEmpty(licenseVendorInfo))
        {
            featureInformation.LicenseVendorInformation = licenseVendorInfo;
            return true;
        }

        LicenseLogger.Log.Error("Error parsing license information for feature {featureName}", featureName);
        return false; // License is not available
    }

    /// <summary>
    /// Collects the SCP config location, environment override, registration token, customer id,
    /// mode and licence path. The log records only whether the token and customer id are present,
    /// not their values.
    /// </summary>
    public LicenseErrorDiagnostics GetLicenseErrorDiagnostics()
    {
        var registrationToken = ScpConfigFileUtils.GetCloudConnectRegistrationToken();
        var customerId = ScpConfigFileUtils.GetCustomerId();

        var diagnostics = new LicenseErrorDiagnostics
        {
            ConfigEnvVar = Environment.GetEnvironmentVariable("SCP_CONFIG_FILEPATH_DNVAS") ?? string.Empty,
            ConfigurationFilePath = ScpConfigFileUtils.ScpConfigPath,
            RegistrationToken = registrationToken,
            CustomerId = customerId,
            LicenseMode = LicenseMode.GetDisplayName(),
            LicensePath = licenseFilePath,
        };

        LicenseLogger.Log.Information(
            "License diagnostics: configPath={configPath}, configEnvironment={configEnvironment}, registrationTokenPresent={registrationTokenPresent}, customerIdPresent={customerIdPresent}, mode={mode}",
            diagnostics.ConfigurationFilePath,
            diagnostics.ConfigEnvVar,
            !string.IsNullOrWhiteSpace(diagnostics.RegistrationToken),
            diagnostics.CustomerId != Guid.Empty,
            diagnostics.LicenseMode);

        return diagnostics;
    }

    /// <summary>
    /// Allowed when the primary mode is Network or Unset; any other mode throws a plain Exception.
    /// Status 210150, logged as invalid locking criteria, becomes
    /// LicenseInstallFailureInvalidLockingCodeException, and other native errors become parsed
    /// LicensingExceptions.
    /// </summary>
    public void InstallNetworkLicense(string licenseLine)
    {
        try
        {
            LicenseLogger.Log.Debug("Installing network license {licenseLine}", licenseLine);
            if (LicenseMode != LicenseMode.Network && LicenseMode is not LicenseMode.Unset)
            {
                LicenseLogger.Log.Error("License mode is not network or standalone network, exiting install network license method");
                throw new Exception("License mode is not network");
            }

            var appContext = GetAppContext();
            appContext.install(licenseLine);
            LicenseLogger.Log.Debug("Installed network license {licenseLine}", licenseLine);
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            if (ex.getStatusCode() == 210150)
            {
                LicenseLogger.Log.Error("Failed to install network license {licenseLine} with exception {ex} due to invalid locking criteria", licenseLine, ex);
                throw new LicenseInstallFailureInvalidLockingCodeException();
            }

            LicenseLogger.Log.Error("Failed to install network license {licenseLine} with exception {ex}", licenseLine, ex);

            throw CreateParsedLicensingException(ex, "Failed to install network license");
        }
    }

    /// <summary>
    /// Looks up the licence hash through a licence-info query and uninstalls by hash; a missing
    /// licenseHash node sends an empty hash. Status 210141, logged as the licence being in use,
    /// becomes LicenseUninstallFailureException. XML errors from LoadXml propagate unchanged.
    /// </summary>
    public void UninstallNetworkLicense(string licenseFeature)
    {
        try
        {
            LicenseLogger.Log.Information("Uninstalling network license for feature {licenseFeature}", licenseFeature);
            if (LicenseMode != LicenseMode.Network && LicenseMode is not LicenseMode.Unset)
            {
                LicenseLogger.Log.Error("License mode is not network, exiting uninstall network license method");
                throw new Exception("License mode is not network");
            }

            LicenseLogger.Log.Debug("Querying license info for feature {licenseFeature} to uninstall", licenseFeature);
            var appContext = GetAppContext();
            var info = appContext.getInfo(QueryXml.GenerateScopeLicenseInfo(licenseFeature), LicensingConstants.SNTL_QUERY_LICENSE_INFO_LATEST);
            LicenseLogger.Log.Debug("License info for feature {licenseFeature} is {info}", licenseFeature, info);

            var doc = new XmlDocument();
            doc.LoadXml(info);
            LicenseLogger.Log.Debug("Extracting license hash for feature {licenseFeature}", licenseFeature);
            var licenseHash = doc.SelectSingleNode("sentinelInfo/feature/licenseHash")?.InnerText ?? "";
            LicenseLogger.Log.Debug("License hash for feature {licenseFeature} is {licenseHash}", licenseFeature, licenseHash);
            LicenseLogger.Log.Debug("Uninstalling license for feature {licenseFeature} with hash {licenseHash}", licenseFeature, licenseHash);
            appContext.uninstall(QueryXml.GenerateUninstallRequest(licenseHash));
            LicenseLogger.Log.Information("Uninstalled license for feature {licenseFeature} with hash {licenseHash}", licenseFeature, licenseHash);
        }
        catch (com.sntl.licensing.LicensingException ex)
        {
            if (ex.getStatusCode() == 210141)
            {
                LicenseLogger.Log.Error("Failed to uninstall network license for feature {licenseFeature} because license is in use : {ex}", licenseFeature, ex);

                throw new LicenseUninstallFailureException(licenseFeature);
            }

            LicenseLogger.Log.Error("Failed to uninstall network license for feature {licenseFeature} with exception {ex}", licenseFeature, ex);
            throw CreateParsedLicensingException(ex, $"Failed to uninstall network license for feature {licenseFeature}");
        }
    }

    /// <summary>
    /// Messages that do not start with "&lt;?xml" yield InvalidThalesErrorXml, the raw message and
    /// code -1. XML messages are parsed for status code and message, and malformed XML throws
    /// XmlException from LoadXml.
    /// </summary>
    internal static (LicensingErrorCode LicenseError, string Message, int ErrorCode) ExtractErrorMessage(com.sntl.licensing.LicensingException ex)
    {
        if (!ex.Message.StartsWith("<?xml"))
        {
            LicenseLogger.Log.Information("No xml just feeding back plain message {ex}", ex);
            return (LicensingErrorCode.InvalidThalesErrorXml, ex.Message, -1);
        }

        return ExtractErrorMessageFromExceptionMessage(ex);
    }

    internal static (LicensingErrorCode LicenseError, string Message, int ErrorCode) ExtractErrorMessageFromExceptionMessage(com.sntl.licensing.LicensingException ex)
    {
        var doc = new XmlDocument();
        doc.LoadXml(ex.Message);
        return ExtractErrorMessageFromExceptionMessageInternal(ex, doc);
    }

    /// <summary>
    /// Example: 214102 gives UsageLimitReached, 210003 gives NetworkServerUnreachable, and any
    /// unlisted code gives ThalesError.
    /// </summary>
    internal static LicensingErrorCode ClassifyThalesErrorCode(int errorCode) => errorCode switch
    {
        210018 => LicensingErrorCode.FeatureNotAvailable,
        214102 => LicensingErrorCode.UsageLimitReached,
        214109 => LicensingErrorCode.LicenseExpired,
        210012 => LicensingErrorCode.CloudLicenseError,
        210003 => LicensingErrorCode.NetworkServerUnreachable,
        214104 => LicensingErrorCode.NetworkServerUnreachable,
        210005 => LicensingErrorCode.NetworkServerUnreachable,
        210014 => LicensingErrorCode.NetworkServerUnreachable,
        _ => LicensingErrorCode.ThalesError,
    };

    /// <summary>
    /// A missing or non-numeric statusCode falls back to InvalidThalesErrorXml with code -1; a
    /// missing statusMessage is replaced with a fixed text.
    /// </summary>
    internal static (LicensingErrorCode LicenseError, string Message, int ErrorCode) ExtractErrorMessageFromExceptionMessageInternal(com.sntl.licensing.LicensingException ex, XmlDocument doc)
    {
        var parsed = int.TryParse(doc?.SelectSingleNode("sentinelInfo/status/statusCode")?.InnerText, out var errorCode);
        if (!parsed)
        {
            return (LicensingErrorCode.InvalidThalesErrorXml, ex.Message, -1);
        }

        var errorMessage = doc?.SelectSingleNode("sentinelInfo/status/statusMessage")?.InnerText ?? "Could not find status message";

        var errorCodeEnum = ClassifyThalesErrorCode(errorCode);
        LicenseLogger.Log.Debug("{licensingErrorCode} error code found {errorCode} in xml", errorCodeEnum, errorCode);
        return (errorCodeEnum, errorMessage, errorCode);
    }

    /// <summary>
    /// Example: context "Failed to configure licensing" with parsed code 210132 and message M gives
    /// "Failed to configure licensing: Licensing error (code 210132): M", carrying the classified
    /// error code.
    /// </summary>
    internal static LicensingException CreateParsedLicensingException(com.sntl.licensing.LicensingException ex, string context = null)
    {
        var (errorCode, message, thalesCode) = ExtractErrorMessage(ex);
        var full = string.IsNullOrEmpty(context) ? $"Licensing error (code {thalesCode}): {message}" : $"{context}: Licensing error (code {thalesCode}): {message}";
        return new LicensingException(full, errorCode);
    }

    /// <summary>
    /// Returns the cached primary context unless recreate is set or no context exists yet.
    /// </summary>
    private ApplicationContext GetAppContext(bool recreate = false)
    {
        if (applicationContext is not null && !recreate)
        {
            return applicationContext;
        }

        applicationContext = CreateAppContextForMode(EffectiveLicenseMode);
        return applicationContext;
    }

    /// <summary>
    /// Local modes contact "no-net". Network contacts the override or the first server, with auto
    /// refresh, no local renewal, remote sessions allowed and the configured port (5093 without a
    /// configuration). Cloud contacts "sntl-cloudlm". Lease disallows terminal and RDP sessions;
    /// Unset first gets the same setting and then has it overwritten to allow them, and Standalone
    /// sets no remote-session attribute. The sharing id combines the host name with the process id
    /// or the user name, depending on LicenseSharingId.
    /// </summary>
    private ApplicationContext CreateAppContextForMode(LicenseMode mode, string serverOverride = null)
    {
        var attrAppContext = new Attribute();
        var contactServer = "no-net";

        if (mode == LicenseMode.Network)
        {
            contactServer = serverOverride ?? networkServer;
            // A blank override, or an empty list when there is no override, throws before any
            // native call.
            if (string.IsNullOrWhiteSpace(contactServer))
            {
                LicenseLogger.Log.Warning("Cannot create network app context because no network server is configured");
                throw new LicensingException("No network server is configured", LicensingErrorCode.NetworkServerUnreachable);
            }

            attrAppContext.set("appcontext_enable_local_renewal", "no");
            attrAppContext.set("appcontext_auto_refresh", "yes");
            attrAppContext.set("appcontext_control_remote_session", "allow-terminal-allow-rdp");
            attrAppContext.set("appcontext_server_port", LicenseConfiguration?.NetworkServerPort.ToString() ?? "5093");
        }
        else if (mode == LicenseMode.Cloud)
        {
            contactServer = "sntl-cloudlm";
            attrAppContext.set("appcontext_auto_refresh", "yes");
            attrAppContext.set("appcontext_enable_local_renewal", "no");
        }

        if (mode == LicenseMode.Unset || mode == LicenseMode.Lease)
        {
            attrAppContext.set("appcontext_control_remote_session", "disallow-terminal-disallow-rdp");
        }

        if (mode == LicenseMode.Unset)
        {
            attrAppContext.set("appcontext_control_remote_session", "allow-terminal-allow-rdp");
        }

        attrAppContext.set("appcontext_contact_server", contactServer);
        LicenseLogger.Log.Information(
            "CreateAppContextForMode: mode={mode}, contactServer={contactServer}, serverOverride={serverOverride}, networkServer={networkServer}",
            mode, contactServer, serverOverride ?? "<null>", networkServer);

        var hostName = Environment.MachineName;
        var username = Environment.UserName;
        string vendorDefinedSharingIdForHost;
        if (LicenseSharingId == HostnamePlusProcessId)
        {
            var currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            vendorDefinedSharingIdForHost = VendorDefinedSharingUtils.GetVendorDefinedSharingId(hostName, $"{currentProcessId}");
        }
        else
        {
            vendorDefinedSharingIdForHost = VendorDefinedSharingUtils.GetVendorDefinedSharingId(hostName, username);
        }

        attrAppContext.set("appcontext_vendor_defined_sharingid", vendorDefinedSharingIdForHost);

        return new ApplicationContext(attrAppContext);
    }

    /// <summary>
    /// Caches one context per mode. For Network the cached context keeps targeting the first server
    /// as of its creation until InvalidateNetworkAppContextCache removes it.
    /// </summary>
    private ApplicationContext GetAppContextForMode(LicenseMode mode)
    {
        if (_appContexts.TryGetValue(mode, out var existingContext))
        {
            return existingContext;
        }

        var context = CreateAppContextForMode(mode);
        _appContexts[mode] = context;
        return context;
    }

    /// <summary>
    /// Looks for a cached Lease or Standalone context first, then reuses the primary context when
    /// the primary mode matches. Only then does it create and cache a new one, which the warning
    /// notes may trigger a background sync.
    /// </summary>
    private ApplicationContext GetLeaseCompatibleAppContext()
    {
        var leaseCompatibleMode = GetConfiguredLeaseCompatibleMode();
        if (_appContexts.TryGetValue(leaseCompatibleMode, out var existingContext))
        {
            LicenseLogger.Log.Debug(
                "Using cached {mode} ApplicationContext for device-locked operation",
                leaseCompatibleMode);
            return existingContext;
        }

        if (EffectiveLicenseMode == leaseCompatibleMode)
        {
            LicenseLogger.Log.Debug(
                "Effective primary mode is {mode}, reusing primary ApplicationContext for device-locked operation",
                EffectiveLicenseMode);
            return GetAppContext();
        }

        LicenseLogger.Log.Warning(
            "No cached {compatibleMode} context and effective primary mode is {effectiveMode}; creating a new device-locked ApplicationContext (may trigger background sync)",
            leaseCompatibleMode,
            EffectiveLicenseMode);

        var context = CreateAppContextForMode(leaseCompatibleMode);
        _appContexts[leaseCompatibleMode] = context;
        return context;
    }

    /// <summary>
    /// Clears the cache and stores only the primary context; contexts for other modes are created
    /// on demand by GetAppContextForMode.
    /// </summary>
    private void CreateAppContextsForAllModes()
    {
        _appContexts.Clear();
        _appContexts[EffectiveLicenseMode] = applicationContext;
    }

    private static int ParseSyncLeaseJobInfo(string syncLeaseJobInfo)
    {
        var doc = new XmlDocument();
        doc.LoadXml(syncLeaseJobInfo);
        return ParseSyncLeaseJobInfoFromXmlDoc(doc);
    }

    /// <summary>
    /// Reads statusCode from any child of the root element; for example,
    /// &lt;root&gt;&lt;job&gt;&lt;statusCode&gt;0&lt;/statusCode&gt;&lt;/job&gt;&lt;/root&gt; gives
    /// 0. A missing or blank node throws FormatException, and so does a non-numeric value through
    /// Convert.ToInt32.
    /// </summary>
    internal static int ParseSyncLeaseJobInfoFromXmlDoc(XmlDocument xmlDoc)
    {
        if (xmlDoc is null)
        {
            throw new ArgumentNullException(nameof(xmlDoc));
        }

        var statusCodeNode = xmlDoc.DocumentElement?.SelectSingleNode("./*/statusCode");
        if (statusCodeNode is null || string.IsNullOrWhiteSpace(statusCodeNode.InnerText))
        {
            throw new FormatException("The synchronization result does not contain a valid statusCode element.");
        }

        return Convert.ToInt32(statusCodeNode.InnerText, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Status 0 is success; anything else is logged and thrown as ThalesError with the extracted
    /// description.
    /// </summary>
    private static void ThrowIfSyncFailed(int status, string syncLeaseJobInfo)
    {
        if (status == 0)
        {
            return;
        }

        var statusDescription = ExtractSyncStatusDescription(syncLeaseJobInfo);
        LicenseLogger.Log.Error(
            "Licence synchronization failed with status {status}: {statusDescription}",
            status,
            statusDescription);
        throw new LicensingException(
            $"Licence synchronization failed with status {status}: {statusDescription}",
            LicensingErrorCode.ThalesError);
    }

    /// <summary>
    /// Searches every eid element anywhere in the document and compares case-insensitively.
    /// </summary>
    internal static bool SyncResultContainsEntitlement(string syncLeaseJobInfo, string expectedEntitlementId)
    {
        var doc = new XmlDocument();
        doc.LoadXml(syncLeaseJobInfo);

        var eidNodes = doc.SelectNodes("//eid");
        if (eidNodes is null)
        {
            return false;
        }

        return eidNodes.Cast<XmlNode>().Any(node =>
            string.Equals(node.InnerText, expectedEntitlementId, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// True when at least one eid element exists; malformed XML throws from LoadXml.
    /// </summary>
    internal static bool SyncResultContainsAnyEntitlement(string syncLeaseJobInfo)
    {
        var doc = new XmlDocument();
        doc.LoadXml(syncLeaseJobInfo);
        return doc.SelectNodes("//eid")?.Count > 0;
    }

    /// <summary>
    /// Returns a stable identity for the sync job described by the given Sentinel XML, or
    /// <c>null</c> when no job element could be found. The identity combines
    /// <c>startTime</c>/<c>endTime</c> (both present on the latest completed sync job XML).
    /// </summary>
    internal static string ExtractSyncJobIdentity(string syncLeaseJobInfo)
    {
        if (string.IsNullOrWhiteSpace(syncLeaseJobInfo))
        {
            return null;
        }

        string startTime;
        string endTime;
        try
        {
            startTime = ExtractValueFromXml("startTime", syncLeaseJobInfo);
            endTime = ExtractValueFromXml("endTime", syncLeaseJobInfo);
        }
        catch (XmlException)
        {
            return null;
        }

        // Example: startTime 100 and endTime 200 give "100|200"; if either is missing, the result
        // is null, which turns off replay detection.
        if (string.IsNullOrWhiteSpace(startTime) || string.IsNullOrWhiteSpace(endTime))
        {
            return null;
        }

        return startTime + "|" + endTime;
    }

    /// <summary>
    /// Any failure, such as a native error or a missing lease-compatible mode, returns null, which
    /// only turns off replay detection.
    /// </summary>
    private string TryGetLatestSyncJobIdentity(bool useLeaseCompatibleAppContext)
    {
        try
        {
            var appContext = useLeaseCompatibleAppContext ? GetLeaseCompatibleAppContext() : GetAppContext();
            var rawInfo = appContext.getInfo("<sentinelScope/>",
                LicensingConstants.SNTL_QUERY_SYNC_LICENSE_JOB_INFO_LATEST);
            return ExtractSyncJobIdentity(rawInfo);
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Debug("Could not read the previous synchronization job identity: {message}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Throws only when all of these hold: a previous identity and expected features exist, the new
    /// job has the same start/end identity, and at least one expected feature is missing from its
    /// successful additions. A replay that did deliver everything is accepted.
    /// </summary>
    private static void ThrowIfSyncResultIsReplayOfPreviousJob(string syncLeaseJobInfo, string previousJobIdentity, IReadOnlyCollection<string> expectedFeatureNames)
    {
        if (!CanDetectSyncReplay(previousJobIdentity, expectedFeatureNames))
        {
            return;
        }

        if (!IsSameSyncJob(syncLeaseJobInfo, previousJobIdentity))
        {
            return;
        }

        var missingByResult = GetMissingSyncResultFeatures(syncLeaseJobInfo, expectedFeatureNames);
        if (missingByResult.Count == 0)
        {
            return;
        }

        LicenseLogger.Log.Warning(
            "Sentinel returned the previously completed synchronization job ({statusDescription}) instead of running a new one; treating it as stale",
            ExtractSyncStatusDescription(syncLeaseJobInfo));

        throw new InvalidOperationException(
            "Sentinel replayed a previously completed synchronization job instead of running a new one.");
    }

    private static bool CanDetectSyncReplay(string previousJobIdentity, IReadOnlyCollection<string> expectedFeatureNames)
    {
        if (string.IsNullOrEmpty(previousJobIdentity))
        {
            // No prior completed job to compare against.
            return false;
        }

        return expectedFeatureNames is { Count: > 0 };
    }

    /// <summary>
    /// Ordinal comparison of the start|end strings; a result without both times is treated as a
    /// different job.
    /// </summary>
    private static bool IsSameSyncJob(string syncLeaseJobInfo, string previousJobIdentity)
    {
        var newJobIdentity = ExtractSyncJobIdentity(syncLeaseJobInfo);

        // Without a startTime/endTime identity the result is ambiguous; do not report a stale replay.
        if (newJobIdentity == null)
        {
            return false;
        }

        return string.Equals(newJobIdentity, previousJobIdentity, StringComparison.Ordinal);
    }

    /// <summary>
    /// Names of <c>addLicense/license</c> entries with <c>statusCode</c>=0 in a sync job XML,
    /// in document order. Ignores non-success statuses so failed provisioning is not mistaken
    /// for an applied entitlement. Returns an empty collection when no <c>addLicense</c> result
    /// block is present.
    /// </summary>
    internal static IReadOnlyCollection<string> ExtractSyncResultAddedFeatureNames(string syncLeaseJobInfo)
    {
        var doc = new XmlDocument();
        doc.LoadXml(syncLeaseJobInfo);

        var licenseNodes = doc.SelectNodes("//addLicense/license[statusCode='0']/featureName");
        if (licenseNodes is null)
        {
            return Array.Empty<string>();
        }

        return licenseNodes.Cast<XmlNode>()
            .Select(node => node.InnerText?.Trim() ?? string.Empty)
            .Where(name => !string.IsNullOrEmpty(name))
            .ToList();
    }

    /// <summary>
    /// Trims the expected names, drops blanks and case-insensitive duplicates, then removes those
    /// that were added successfully. Example: expected ["A", " a ", "B"] with added ["a"] gives
    /// ["B"]; null or empty expectations give an empty list.
    /// </summary>
    internal static IReadOnlyCollection<string> GetMissingSyncResultFeatures(
        string syncLeaseJobInfo,
        IReadOnlyCollection<string> expectedFeatureNames)
    {
        if (expectedFeatureNames is null || expectedFeatureNames.Count == 0)
        {
            return Array.Empty<string>();
        }

        var addedFeatures = new HashSet<string>(ExtractSyncResultAddedFeatureNames(syncLeaseJobInfo), StringComparer.OrdinalIgnoreCase);
        return expectedFeatureNames
            .Where(name => !string.IsNullOrWhiteSpace(name))
            .Select(name => name.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Where(name => !addedFeatures.Contains(name))
            .ToList();
    }

    /// <summary>
    /// Runs after the replay check, so a feature missing from a fresh job throws here with the list
    /// of missing names.
    /// </summary>
    private static void ThrowIfSyncResultDidNotDeliverExpectedFeatures(
        string syncLeaseJobInfo,
        IReadOnlyCollection<string> expectedFeatureNames)
    {
        var missingByResult = GetMissingSyncResultFeatures(syncLeaseJobInfo, expectedFeatureNames);
        if (missingByResult.Count == 0)
        {
            return;
        }

        var missingList = string.Join(", ", missingByResult);
        LicenseLogger.Log.Warning(
            "Sentinel returned a completed synchronization job ({statusDescription}) that did not install the expected feature(s) {missingFeatures}; treating it as stale",
            ExtractSyncStatusDescription(syncLeaseJobInfo),
            missingList);

        throw new InvalidOperationException(
            $"The completed synchronization result did not install the expected feature(s) '{missingList}'.");
    }

    /// <summary>
    /// Returns the cached value after the first call, so a ProductVersion set later is not
    /// reflected.
    /// </summary>
    public string GetVendorUsageData()
    {
        if (!string.IsNullOrEmpty(_cachedVendorUsageData))
        {
            return _cachedVendorUsageData;
        }

        _cachedVendorUsageData = GenerateVendorUsageData(
            Environment.MachineName,
            GetMacAddress(),
            GetDiskSerial(),
            ProductVersion);

        return _cachedVendorUsageData;
    }

    /// <summary>
    /// Joins the four parts with double underscores, replaces unsupported characters with "%",
    /// truncates the result to 255 characters and returns "unknown" if it is empty. Example: host
    /// PC1, MAC 00AA, disk S1 and version 2 give "PC1__00AA__S1__2" before replacement.
    /// </summary>
    internal static string GenerateVendorUsageData(string hostname, string macAddress, string diskSerial, string productVersion)
    {
        var data = $"{hostname}__{macAddress}__{diskSerial}__{productVersion}";
        var vendorUsageData = data.ReplaceUnsupportedThalesCharacters("%"); // MAX 255 can contain alphanumerical values hard to keep track of unsupported characters
        if (vendorUsageData.Length > 255)
        {
            vendorUsageData = vendorUsageData[..255];
        }

        if (string.IsNullOrEmpty(vendorUsageData))
        {
            vendorUsageData = "unknown";
        }

        return vendorUsageData;
    }

    /// <summary>
    /// Uses WMI on Windows and an lsblk pipeline otherwise.
    /// </summary>
    internal string GetDiskSerial()
    {
        return OperatingSystem.IsWindows()
            ? GetDiskSerialWindows()
            : GetDiskSerialLinux();
    }

    [SupportedOSPlatform("windows")]
    internal static string GetDiskSerialWindows()
    {
        try
        {
            // Use a timeout to prevent the entire login process from hanging on the WMI query
            var diskSerialTask = Task.Run(() =>
            {
                // Returns the first non-empty SerialNumber from Win32_PhysicalMedia, or "unknown"
                // when there is none.
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                var queryCollection = searcher.Get();
                foreach (ManagementObject mo in queryCollection)
                {
                    if (mo["SerialNumber"] != null)
                    {
                        var serialNumber = mo["SerialNumber"].ToString();
                        if (!string.IsNullOrEmpty(serialNumber))
                        {
                            return serialNumber;
                        }
                    }
                }
                return "unknown";
            });

            // Wait max 5 seconds for WMI query to complete
            if (diskSerialTask.Wait(TimeSpan.FromSeconds(5)))
            {
                return diskSerialTask.Result;
            }

            // On timeout the query task keeps running in the background and "unknown" is returned.
            LicenseLogger.Log.Warning("WMI query for disk serial timed out after 5 seconds");
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error(ex, "Failed to get disk serial number");
        }

        return "unknown";
    }

    [SupportedOSPlatform("linux")]
    internal static string GetDiskSerialLinux()
    {
        try
        {
            // Lists disk devices without partitions, keeps the first line matching sd or nvm and
            // prints its serial column; bash runs it so that the pipes work.
            const string linuxDriveCommand = "lsblk --nodeps -o name,serial |grep -e \"sd\" -e \"nvm\" | head -n 1| awk {'print $2'}";
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{linuxDriveCommand}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            // All output is read before waiting for exit, so a full output pipe cannot block the
            // child process.
            process.Start();
            var result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error(ex, "Failed to get disk serial number");
        }
        return "unknown";
    }

    /// <summary>
    /// Takes the first interface that is up and not loopback; its address prints as hex without
    /// separators. An empty address or a timeout after 5 seconds gives "unknown".
    /// </summary>
    internal static string GetMacAddress()
    {
        try
        {
            // Use a timeout to prevent the entire login process from hanging on the network interface query
            var macAddressTask = Task.Run(() =>
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up
                                  && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(nic => nic.GetPhysicalAddress().ToString())
                    .FirstOrDefault() ?? "unknown";
            });

            // Wait max 5 seconds for network interface query to complete
            if (macAddressTask.Wait(TimeSpan.FromSeconds(5)))
            {
                var macAddress = macAddressTask.Result;
                if (!string.IsNullOrEmpty(macAddress))
                {
                    return macAddress;
                }
            }
            else
            {
                LicenseLogger.Log.Warning("Network interface query for MAC address timed out after 5 seconds");
            }
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error(ex, "Failed to get mac address");
        }

        return "unknown";
    }

    /// <summary>
    /// A null session gives a placeholder description. If reading the session info throws, the
    /// description names the exception type and the info is empty.
    /// </summary>
    internal static (string Description, string SessionInfo) DescribeSessionAndGetSessionInfo(LoginSession session)
    {
        if (session == null)
        {
            return ("<null session>", string.Empty);
        }

        try
        {
            var sessionInfo = session.getSessionInfo(LicensingConstants.SNTL_SESSIONINFO_LATEST);
            var sessionDescription = ParseSessionInfoXml(sessionInfo, session.GetHashCode());
            return (sessionDescription, sessionInfo);
        }
        catch (Exception ex)
        {
            return ($"Session(Hash={session.GetHashCode()},InfoError={ex.GetType().Name})", string.Empty);
        }
    }

    /// <summary>
    /// Builds a one-line description from sessionId, keyTimeLeftInSecs and lastErrorStatus; a blank
    /// XML or a missing sessionId falls back to the hash code. Example: id 12, 300 seconds left and
    /// status 0 give "Session(Id=12,KeyLeftSecs=300,LastErr=0)".
    /// </summary>
    internal static string ParseSessionInfoXml(string xml, int fallbackHash)
    {
        string Extract(string tag)
        {
            var match = Regex.Match(xml, $"<{tag}>(.*?)</{tag}>");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        if (string.IsNullOrWhiteSpace(xml))
        {
            return $"Session(Id={fallbackHash},KeyLeftSecs=,LastErr=)";
        }

        try
        {
            var sessionId = Extract("sessionId");
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                sessionId = fallbackHash.ToString();
            }

            var keyLifeTime = Extract("keyTimeLeftInSecs");
            var lastErrorStatus = Extract("lastErrorStatus");
            return $"Session(Id={sessionId},KeyLeftSecs={keyLifeTime},LastErr={lastErrorStatus})";
        }
        catch
        {
            return $"Session(Id={fallbackHash},KeyLeftSecs=,LastErr=)";
        }
    }

    /// <summary>
    /// The callback is captured by the retry strategies when they are built, so the pipelines are
    /// rebuilt to use the new one.
    /// </summary>
    public void SetRetryMessageCallback(Action<string> callback)
    {
        _retryMessageCallback = callback;
        BuildRetryPipeline(LicenseConfiguration?.MaxRetryDelayMs, LicenseConfiguration?.MaxLoginInternalErrorRetry);
    }

    /// <summary>
    /// Setting either sync callback also lowers sync log lines to Debug through HasSyncReporter.
    /// </summary>
    public void SetSyncProgressCallback(Action<int> callback)
    {
        _syncProgressCallback = callback;
    }

    public void SetSyncProgressDetailCallback(Action<SyncProgressInfo> callback)
    {
        _syncProgressDetailCallback = callback;
    }

    /// <summary>
    /// Looks up by hash code under the login lock; returns null for a null or untracked session.
    /// </summary>
    public SessionMetadata GetSessionMetadata(LoginSession session)
    {
        if (session == null)
        {
            return null;
        }

        lock (_loginLock)
        {
            _sessionMetadata.TryGetValue(session.GetHashCode(), out var metadata);
            return metadata;
        }
    }

    /// <summary>
    /// Records the mode, feature, server and UTC login time keyed by hash code; a later session
    /// with the same hash replaces the entry.
    /// </summary>
    private void TrackSession(LoginSession session, LicenseMode mode, string featureName, string serverName)
    {
        var metadata = new SessionMetadata
        {
            Mode = mode,
            FeatureName = featureName,
            NetworkServer = serverName,
            LoginTime = DateTime.UtcNow
        };
        _sessionMetadata[session.GetHashCode()] = metadata;
        LicenseLogger.Log.Debug("Tracked session metadata: mode={mode}, feature={featureName}, server={serverName}", mode, featureName, serverName);
    }

    private void UntrackSession(LoginSession session)
    {
        if (session != null)
        {
            _sessionMetadata.Remove(session.GetHashCode());
        }
    }

    /// <summary>
    /// Returns empty strings for an empty id. It returns the id with an empty identifier when the
    /// id is not a valid entitlement id, the API returns no customer name, or the call fails, and
    /// none of these results are cached. A resolved name and identifier, formatted with
    /// ToString("D"), are cached statically for later calls.
    /// </summary>
    public async Task<(string Name, string Identifier)> ResolveCustomerDataAsync(string entitlementId)
    {
        if (string.IsNullOrEmpty(entitlementId))
        {
            return (string.Empty, string.Empty);
        }

        if (!StringUtils.IsValidEntitlementId(entitlementId))
        {
            LicenseLogger.Log.Warning("Entitlement ID: '{entitlementId}' is not a valid GUID, skipping customer data resolution", entitlementId);
            return (entitlementId, string.Empty);
        }

        if (_customerDataCache.TryGetValue(entitlementId, out var cachedResult))
        {
            LicenseLogger.Log.Debug("Customer info for entitlement {entitlementId} found in static cache", entitlementId);
            return cachedResult;
        }

        try
        {
            LicenseLogger.Log.Debug("Resolving customer name for entitlement {entitlementId}", entitlementId);
            var entitlement = await new EMSLicenseApi().GetEntitlement(entitlementId);
            var resolvedCustomerName = entitlement?.Customer?.Name;

            if (string.IsNullOrEmpty(resolvedCustomerName))
            {
                LicenseLogger.Log.Warning("Could not resolve customer name for entitlement {entitlementId} (might be PROD and DEV mismatch), falling back to entitlement ID", entitlementId);
                return (entitlementId, string.Empty);
            }
            var resolvedCustomerIdentifier = entitlement?.Customer?.Identifier.ToString("D");
            var result = (resolvedCustomerName, resolvedCustomerIdentifier);
            _customerDataCache[entitlementId] = result;
            LicenseLogger.Log.Information("Resolved customer name for entitlement {entitlementId}: {customerName}, identifier: {customerIdentifier}", entitlementId, resolvedCustomerName, resolvedCustomerIdentifier);
            return result;
        }
        catch (Exception ex)
        {
            LicenseLogger.Log.Error(ex, "Failed to resolve customer name for entitlement {entitlementId}", entitlementId);
            return (entitlementId, string.Empty);
        }
    }
}
