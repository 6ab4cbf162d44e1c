namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Holds the fatigue check point results for one aggregated check.
    /// </summary>
    public class AggregatedFatigueCheckResult
    {
        /// <summary>
        /// The check points 
        /// </summary>
        public FatigueCheckPointResult[]? FatigueCheckPointResults { get; set; }
    }
}
