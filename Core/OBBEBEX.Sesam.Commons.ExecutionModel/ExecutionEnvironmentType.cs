namespace OBBEBEX.Sesam.Commons.ExecutionModel
{
    /// <summary>
    /// Identifies the current execution environment.
    /// </summary>
    public enum ExecutionEnvironmentType
    {
        /// <summary>
        /// Execution environment is running locally (i.e. on a developers machine or a build server).
        /// </summary>
        Local,
        /// <summary>
        /// Execution environment is Azure Batch.
        /// </summary>
        AzureBatch,
        /// <summary>
        /// Execution environment is running in a container in a cloud environment.
        /// </summary>
        Cloud,
        /// <summary>
        /// Execution environment could not be identified.
        /// </summary>
        Unknown
    }
}
