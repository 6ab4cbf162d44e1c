using System;
using System.Windows.Input;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;

namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry
{
    /// <summary>
    /// A wrapper around ICommand that adds telemetry logging.
    /// This allows us to track command usage without duplicating telemetry code throughout the application.
    /// </summary>
    public class TelemetryCommandWrapper : ICommand
    {
        private readonly ICommand innerCommand;
        private readonly string commandName;
        private readonly ITelemetryLogger telemetryLogger;
        private readonly TelemetryEventSources telemetryEventSource;
        
        /// <summary>
        /// All arguments except the event source must be non-null, or the constructor throws
        /// ArgumentNullException.
        /// </summary>
        public TelemetryCommandWrapper(ICommand innerCommand, string commandName, ITelemetryLogger telemetryLogger, TelemetryEventSources telemetryEventSource)
        {
            this.innerCommand = innerCommand ?? throw new ArgumentNullException(nameof(innerCommand));
            this.commandName = commandName ?? throw new ArgumentNullException(nameof(commandName));
            this.telemetryLogger = telemetryLogger ?? throw new ArgumentNullException(nameof(telemetryLogger));
            this.telemetryEventSource = telemetryEventSource;
        }

        public ICommand InnerCommand => innerCommand;

        /// <summary>
        /// Subscriptions go straight to the inner command, so the wrapper adds no state of its own
        /// for CanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => innerCommand.CanExecuteChanged += value;
            remove => innerCommand.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => innerCommand.CanExecute(parameter);

        public void Execute(object parameter)
        {
            // The timed event is disposed when Execute returns or throws, so the measured duration
            // covers the inner command including its failures.
            using var _ = telemetryLogger.LogCommandExecutedTimedEvent(commandName, telemetryEventSource);
            innerCommand.Execute(parameter);
        }
    }
    
    /// <summary>
    /// Extension methods for easily wrapping commands with telemetry tracking.
    /// </summary>
    public static class TelemetryCommandExtensions
    {
        /// <summary>
        /// Wraps an ICommand with telemetry tracking using the given command name.
        /// </summary>
        public static ICommand WithTelemetry(this ICommand command, string commandName, ITelemetryLogger telemetryLogger, TelemetryEventSources telemetryEventSource)
        {
            // Skip wrapping if command, logger or command name is missing
            if (command == null || telemetryLogger == null ||  string.IsNullOrEmpty(commandName))
            {
                // Returns the command unwrapped, possibly null, so callers never get
                // ArgumentNullException from the wrapper constructor.
                return command;
            }
            
            return new TelemetryCommandWrapper(command, commandName, telemetryLogger, telemetryEventSource);
        }
    }
}
