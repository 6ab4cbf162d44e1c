namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Processing type for results.
    /// </summary>
    public enum ProcessingTypeUls
    {
        /// <summary>
        /// Process result cases, and calculate capacity models.
        /// </summary>
        ResultCases,
        /// <summary>
        /// Use pre-calculated capacity models
        /// </summary>
        CapacityModels
    }
}
