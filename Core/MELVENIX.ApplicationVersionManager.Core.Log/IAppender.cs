namespace MELVENIX.ApplicationVersionManager.Core.Log
{
    /// <summary>
    /// A destination for LoggingEvent instances. Name identifies the appender, and Close ends its
    /// use.
    /// </summary>
    interface IAppender
    {
        /// <summary>
        /// Closes the appender and releases resources.
        /// </summary>
        void Close();


        /// <summary>
        /// Log the logging event in Appender specific way.
        /// </summary>
        /// <param name="loggingEvent">the event to log</param>
        void DoAppend(LoggingEvent loggingEvent);



        /// <summary>
        /// Gets or sets the name of this appender.
        /// </summary>
        /// <value>The name of the appender.</value>
        string Name { get; set; }

    }
}
