namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies a requirement for task processing capability 
    /// </summary>
    public interface ITaskProcessingCapabilityRequirement
    {
        /// <summary>
        /// Gets capability requirement matching
        /// </summary>
        /// <param name="capability">Requested capability requirement</param>
        /// <returns>true if matches, false otherwise</returns>
        bool Matches(ITaskProcessingCapability capability);
    }
}
