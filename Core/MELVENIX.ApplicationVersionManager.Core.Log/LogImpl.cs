using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    /// <summary>
    /// ILog facade that turns each level call into a LoggingEvent and passes it to Logger. No level
    /// filtering happens here.
    /// </summary>
    class LogImpl : ILog, ILoggerWrapper
    {

        public LogImpl(string baseFile)
        {
            // Logger has a public setter, so this instance can be replaced later. Every call below
            // reads the current value, and a null Logger throws NullReferenceException.
            Logger = new Logger(baseFile);
        }


        /// <summary>
        /// Gets the underlying <see cref="ILogger" /> for this category
        /// </summary>
        /// <value>
        /// The underlying <see cref="ILogger" /> for this category.
        /// </value>
        public ILogger Logger { get; set; }

        #region Implementation of ILog

        /// <summary>
        /// Log a message object with the <see cref="F:Level.Error"/> level.
        /// </summary>
        /// <param name="message">the message object to log</param>
        public void Error(string message)
        {
            // The message-only overloads pass a null exception. Calling them with a null message
            // therefore throws ArgumentNullException from LoggingEvent instead of logging.
            Error(message, null);
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Error"/> level including
        /// the stack trace of the <see cref="T:System.Exception"/> <paramref name="exception"/> passed as a parameter.
        /// </summary>
        /// <param name="message">the message object to log</param>
        /// <param name="exception">the exception to log, including its stack trace</param>
        public void Error(string message, System.Exception exception)
        {
            // The event's timestamp is taken here at construction, not when Logger writes it, so a
            // delayed write still shows the call time.
            Logger.Log(new LoggingEvent(Level.Error, message, exception));
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Fatal"/> level. 
        /// </summary>
        /// <param name="message">the message object to log</param>
        public void Fatal(string message)
        {
            Fatal(message, null);
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Fatal"/> level including
        /// the stack trace of the <see cref="T:System.Exception"/> passed
        /// as a parameter.
        /// </summary>
        /// <param name="message">the message object to log</param>
        /// <param name="exception">the exception to log, including its stack trace</param>
        public void Fatal(string message, System.Exception exception)
        {
            // Same path as Error; only the level differs.
            Logger.Log(new LoggingEvent(Level.Fatal, message, exception));
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Info"/> level. 
        /// </summary>
        /// <param name="message">the message object to log</param>
        public void Info(string message)
        {
            Info(message, null);
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Info"/> level including
        /// the stack trace of the <see cref="T:System.Exception"/> <paramref name="exception"/> 
        /// passed as a parameter.
        /// </summary>
        /// <param name="message">the message object to log</param>
        /// <param name="exception">the exception to log, including its stack trace</param>
        public void Info(string message, System.Exception exception)
        {
            // Same path as Error; only the level differs.
            Logger.Log(new LoggingEvent(Level.Info, message, exception));
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Warn"/> level including
        /// the stack trace of the <see cref="T:System.Exception"/> <paramref name="exception"/> passed as a parameter.
        /// </summary>
        /// <param name="message">the message object to log</param>
        /// <param name="exception">the exception to log, including its stack trace</param>
        public void Warn(string message, System.Exception exception)
        {
            // Same path as Error; only the level differs.
            Logger.Log(new LoggingEvent(Level.Warn, message, exception));
        }

        /// <summary>
        /// Log a message object with the <see cref="F:MELVENIX.ApplicationVersionManager.Core.Log.Level.Warn"/> level. 
        /// </summary>
        /// <param name="message">the message object to log</param>
        public void Warn(string message)
        {
            Warn(message, null);
        }
        #endregion
    }
}
