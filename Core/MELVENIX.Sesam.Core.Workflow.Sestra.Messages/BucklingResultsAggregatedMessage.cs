namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Published when a buckling run's results have been aggregated, with counts of what was aggregated.
    /// </summary>
    public class BucklingResultsAggregatedMessage
    {
        public int NumberOfCapacityModelsProcessed { get; set; }
        public int NumberOfResultCasesProcessed { get; set; }
    }
}
