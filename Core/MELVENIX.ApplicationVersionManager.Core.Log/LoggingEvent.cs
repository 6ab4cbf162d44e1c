/*
 * A log record holding the level, message, exception, caller boundary type, creation time and
 * application name, which ToString turns into one line. All properties have private setters, so
 * only the constructors fill them. The three-argument constructor refuses an event with neither
 * message nor exception and sets the caller type to object; the four-argument one stores its
 * arguments as given.
 */
using System;
using System.Text;
using MELVENIX.ApplicationVersionManager.Core.Log.Util;

namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    [Serializable]
    class LoggingEvent
    {
        DateTime timeStamp;
        readonly string applicationName;
        public LoggingEvent(Level level, object message, Exception exception)
        {
            // An exception alone is enough: (null, ex) passes, while (null, null) throws.
            if ((message != null) || (exception != null))
            {
                CallerStackBoundaryDeclaringType = typeof(object);
                this.Level = level;
                Message = message;
                Exception = exception;
                timeStamp = DateTime.Now;
                applicationName = SystemInfo.ApplicationFriendlyName;
            }
            else
            {
                throw new ArgumentNullException("message");
            }
        }

        public LoggingEvent(Level level, object message)
            : this(level, message, null)
        {
        }

        /// <summary>
        /// There is no null check here, so the caller type can be null; ToString then prints N/A.
        /// </summary>
        public LoggingEvent(Type callerStackBoundaryDeclaringType, Level level, object message, Exception exception)
        {
            this.CallerStackBoundaryDeclaringType = callerStackBoundaryDeclaringType;
            this.Message = message;
            this.Exception = exception;
            this.Level = level;
            this.timeStamp = DateTime.Now;
            applicationName = SystemInfo.ApplicationFriendlyName;
        }
        public Type CallerStackBoundaryDeclaringType { get; private set; }
        public Level Level { get; private set; }
        public object Message { get; private set; }
        public Exception Exception { get; private set; }

        public override string ToString()
        {
            // For example, application App, Level.Warn and message "disk low" give "App :
            // System.Object : 10:15 : Warn : disk low"; the time uses the current culture's short
            // time format.
            StringBuilder sb = new StringBuilder(string.Format("{0} : {1} : {2} : {3} : {4}", applicationName, CallerStackBoundaryDeclaringType != null ? CallerStackBoundaryDeclaringType.ToString() : "N/A", timeStamp.ToShortTimeString(), Level, Message));
            if (Exception != null)
            {
                sb.AppendFormat(" : {0}", Exception.StackTrace);
            }
            return sb.ToString();
        }

    }
}
