namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies the way scope events are triggered
    /// </summary>
    public enum EventTriggerBehaviour
    {
        /// <summary>
        /// Trigger events on all scopes
        /// </summary>
        TriggerAll,
        /// <summary>
        /// Trigger events only on the root scope
        /// </summary>
        TriggerRoot
    }
}
