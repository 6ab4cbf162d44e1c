namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Message carrying only the activity that was added.
    /// </summary>
    public class ActivityAddedMessage
    {
        /// <summary>
        /// Gets or sets the added activity.
        /// </summary>
        /// <value>
        /// The activity.
        /// </value>
        public Activity Activity { get; set; }
    }
}
