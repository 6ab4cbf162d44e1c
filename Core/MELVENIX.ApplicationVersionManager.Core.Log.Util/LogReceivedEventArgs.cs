using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log.Util
{
    /// <summary>
    /// Carries one LogLog to LogReceivedEventHandler subscribers.
    /// </summary>
    internal class LogReceivedEventArgs : EventArgs
    {
        private readonly LogLog loglog;

        /// <summary>
        /// Constructs a new instance of the <see cref="LogReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="loglog">The <see cref="LogLog"/> received.</param>
        /// <remarks>
        /// Constructs a new instance of the <see cref="LogReceivedEventArgs"/> class.
        /// </remarks>
        public LogReceivedEventArgs(LogLog loglog)
        {
            // Stored as given, and a null LogLog is not rejected. The instance is read-only after
            // construction.
            this.loglog = loglog;
        }

        /// <summary>
        /// Gets the <see cref="LogLog"/>.
        /// </summary>
        /// <value>
        /// The <see cref="LogLog"/>.
        /// </value>
        /// <remarks>
        /// The <see cref="LogLog"/>.
        /// </remarks>
        internal LogLog LogLog
        {
            get { return loglog; }
        }
    }
}
