namespace MELVENIX.Sesam.TelemetryService
{
    using MELVENIX.ProductAnalytics;
    using MELVENIX.Sesam.Telemetry.Logger;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Worker service that monitors and processes telemetry log files.
    /// </summary>
    public class Worker : BackgroundService
    {
        private readonly ILogger<Worker> logger;

        private readonly ITelemetrySender telemetrySender;

        private readonly FileSystemWatcher watcher;

        private readonly IPreferenceHandler preferenceHandler;

        private readonly LogProcessor logProcessor;

        private Timer timer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Worker"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="telemetrySender">The telemetry sender service.</param>
        /// <param name="preferenceHandler">Handles telemetry user preferences.</param>
        /// <param name="logProcessor">Handles telemetry logs</param>
        public Worker(ILogger<Worker> logger, ITelemetrySender telemetrySender, IPreferenceHandler preferenceHandler, LogProcessor logProcessor)
        {
            this.logger = logger;
            this.telemetrySender = telemetrySender;
            this.preferenceHandler = preferenceHandler;
            this.logProcessor = logProcessor;

            this.watcher = new FileSystemWatcher();

            // Watch for changes related to new files
            this.watcher.NotifyFilter = NotifyFilters.Attributes
                                      | NotifyFilters.Size
                                      | NotifyFilters.LastWrite
                                      | NotifyFilters.CreationTime;

            // Ensure the telemetry log directory exists
            Directory.CreateDirectory(EventLogger.TelemetryLogDirectory);
            this.watcher.Path = EventLogger.TelemetryLogDirectory;

            // Only Changed is handled; files that are created and left untouched are picked up by
            // the hourly sweep instead.
            this.watcher.Changed += this.OnChanged;

            // Enable event raising
            this.watcher.EnableRaisingEvents = true;
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Events can fire while the writer still holds the file and can fire more than once
            // per file.
            this.HandleLogFile(e.FullPath);
        }

        private void HandleLogFile(string logPath)
        {
            // Read fresh on every file so a consent change takes effect without restarting the
            // worker.
            UserTelemetryPreference telemetryPreference = this.preferenceHandler.GetTelemetryPreference();

            // Send logs if the user has opted in
            if (telemetryPreference != null && telemetryPreference.TelemetryPreference == TelemetryPreference.OptIn)
            {
                // If TelemetrySender is offline, return without deleting log
                if (!this.IsTelemetrySenderOnline())
                {
                    // The log is kept while the sender is offline so a later change event or the
                    // hourly sweep can send it.
                    return;
                }

                // Only entries written after the opt-in timestamp are sent, so events recorded
                // before consent are dropped.
                this.ParseLogEntries(logPath, telemetryPreference.Timestamp);
            }
            else
            {
                // Silently ignore deletion failures (e.g., file still in use)
                try
                {
                    // Without opt-in, including a missing or Unset preference, logs are deleted
                    // rather than kept for later.
                    File.Delete(logPath);
                }
                catch (Exception)
                {
                }
            }
        }

        private void ParseLogEntries(string logPath, DateTime optInTimestamp)
        {
            List<EventData> entries = this.logProcessor.DeserializeLog(logPath);

            List<EventData> filteredLogEntries = this.logProcessor.FilterLogEntriesByTimeStamp(entries, optInTimestamp);

            // Send events via TelemetrySender
            foreach (EventData logEntry in filteredLogEntries)
            {
                logEntry.MapFieldsToProperties();
                // Metrics may be absent in a log entry; an empty collection is passed instead of
                // null.
                this.telemetrySender.SendData(logEntry.EventName, logEntry.Properties, logEntry.Metrics ?? new ());
            }

            // Flushed once per file, after all of its entries are queued.
            this.telemetrySender.FlushData();
        }

        /// <summary>
        /// Callback method triggered hourly to perform log file clean-up.
        /// </summary>
        /// <param name="state">Unused state parameter.</param>
        private void HourlyLogCleanUp(object? state)
        {
            // Also runs once at startup, since the timer's first due time is zero, to handle files
            // left from earlier runs.
            this.logger.LogInformation("Hourly log clean-up triggered at: {time}", DateTimeOffset.Now);

            try
            {
                // Iterate through each file in the Telemetry Logs folder
                foreach (var filePath in Directory.GetFiles(EventLogger.TelemetryLogDirectory))
                {
                    // Check if file is in use by the writer
                    if (!this.IsFileInUse(filePath))
                    {
                        // Files still held by the writer are skipped and retried on the next
                        // hourly run.
                        this.HandleLogFile(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error checking for leftover log files in directory: {dir}", EventLogger.TelemetryLogDirectory);
            }
        }

        private bool IsFileInUse(string filePath)
        {
            try
            {
                // Try to open the file safely
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false; // Not in use
                }
            }
            catch (IOException)
            {
                // Being written to or locked by another process
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Some other process or user might be holding or restricting access
                return true;
            }
            catch (Exception ex)
            {
                // Any other unexpected error also indicates “usage” in a safety sense
                this.logger.LogWarning(ex, "Unexpected exception when checking if file is in use: {FilePath}", filePath);
                // Unknown failures count as in use so the file is neither sent nor deleted.
                return true;
            }
        }

        private bool IsTelemetrySenderOnline()
        {
            var telemetrySenderState = this.telemetrySender.GetState();
            if (telemetrySenderState == null)
            {
                return false;
            }

            // A null state is treated as offline.
            return telemetrySenderState.State == TelemetrySender.States.Ready;
        }

        /// <summary>
        /// Executes the worker service logic.
        /// </summary>
        /// <param name="stoppingToken">Token to signal when service is stopping.</param>
        /// <returns>A task representing the async execution.</returns>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Initialize the timer
            this.timer = new Timer(this.HourlyLogCleanUp, null, TimeSpan.Zero, TimeSpan.FromHours(1));

            try
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    if (this.logger.IsEnabled(LogLevel.Information))
                    {
                        this.logger.LogInformation("Worker running at: {time}", DateTimeOffset.Now);
                    }

                    // This loop only logs a heartbeat every 10 seconds; the file work runs on the
                    // watcher and timer callbacks.
                    await Task.Delay(10000, stoppingToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Do nothing if caught
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "{Message}", ex.Message);
                // Any unexpected failure terminates the process with exit code 1.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Stops the worker service gracefully.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A task representing the async shutdown.</returns>
        public override Task StopAsync(CancellationToken cancellationToken)
        {
            this.logger.LogInformation("Worker is stopping. Timer will be halted.");

            // Change returns bool
            this.timer?.Change(-1, 0);

            return base.StopAsync(cancellationToken);
        }

        /// <summary>
        /// Cleans up resources used by the worker service.
        /// </summary>
        public override void Dispose()
        {
            this.watcher.Changed -= this.OnChanged;
            this.watcher.Dispose();

            this.timer?.Dispose();

            base.Dispose();
        }
    }
}
