using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using Newtonsoft.Json;

namespace MELVENIX.Sesam.Telemetry.Logger
{
    /// <summary>
    /// Represents telemetry event data
    /// </summary>
    public class EventData : IEventData
    {
        #region Public Properties

        /// <summary>
        /// The timestamp of the telemetry event
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The name of the telemetry event
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Name of the application generating the telemetry event
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Version of the application generating the telemetry event
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Free-text message; MapFieldsToProperties copies it into Properties under "Message" only
        /// when non-empty.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// OperationId, ParentOperationId and CorrelationId are plain strings; nothing here checks
        /// their format or links them.
        /// </summary>
        public string OperationId { get; set; }

        public string ParentOperationId { get; set; }

        /// <summary>
        /// SessionId is also stamped on every record by the EventLogger enricher, independent of
        /// this field.
        /// </summary>
        public string SessionId { get; set; }

        public string CorrelationId { get; set; }

        public string Category { get; set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Maps specific field values into the corresponding properties dictionary entries.
        /// This ensures backward compatibility and avoids storing duplicate data in both fields and properties.
        /// If a field is null or empty, it is not added to the properties dictionary.
        /// </summary>
        public void MapFieldsToProperties()
        {
            // Add values to the Properties dictionary if the corresponding field is not null or empty

            if (!string.IsNullOrEmpty(Message))
            {
                // Assignment by indexer overwrites any existing "Message" entry rather than
                // throwing on a duplicate key.
                Properties["Message"] = Message;
            }

            if (!string.IsNullOrEmpty(OperationId))
            {
                Properties["OperationId"] = OperationId;
            }

            if (!string.IsNullOrEmpty(ParentOperationId))
            {
                Properties["ParentOperationId"] = ParentOperationId;
            }

            if (!string.IsNullOrEmpty(SessionId))
            {
                Properties["SessionId"] = SessionId;
            }

            if (!string.IsNullOrEmpty(CorrelationId))
            {
                Properties["CorrelationId"] = CorrelationId;
            }

            if (!string.IsNullOrEmpty(Category))
            {
                Properties["Category"] = Category;
            }

            if (!string.IsNullOrEmpty(Version))
            {
                Properties["Version"] = Version;
            }

            // ApplicationName and Version are written last, so they replace any caller-supplied
            // entries with the same keys.
            if (!string.IsNullOrEmpty(ApplicationName))
            {
                Properties["ApplicationName"] = ApplicationName;
            }
        }

        #endregion

        /// <summary>
        /// The custom properties of the telemetry event
        /// </summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The custom metrics of the telemetry event
        /// </summary>
        public Dictionary<string, double> Metrics { get; set; } = new Dictionary<string, double>();
    }
}
