using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// A struct, so copies are independent but the lists inside are shared by reference.
    /// </summary>
    public struct UlsCodeCheckResult
    {
        public string RunId { get; set; }

        public int CapacityModelId { get; set; }

        /// <summary>
        /// Holds one ID for a single-connection check and several for a multi-connection check.
        /// </summary>
        public List<int> ConnectionIds { get; set; }

        public int ResultCase { get; set; }

        public List<RuleCheckResult> Results { get; set; }

        /// <summary>
        /// The time at which this result case was evaluated.
        /// </summary>
        public double TimeInstant { get; set; }

        /// <summary>
        /// The maximum utilization factor (UC) among all criteria for all connections computed for this multi-connection/single-connection code-check.
        /// </summary>
        public double MaxUf { get; set; }

        /// <summary>
        /// The connection having the maximum utilization factor (UC) among all connections for this multi-connection/single-connection code-check.
        /// </summary>
        public int MaxUfConnectionId { get; set; }

        /// <summary>
        /// The criterion ID within the connection having the maximum utilization factor (UC) among all criteria for this given connection for this multi-connection/single-connection code-check.
        /// </summary>
        public string MaxUfCriterionId { get; set; }

        /// <summary>
        /// (Optional) The criterion reference within the connection having the maximum utilization factor (UC) among all criteria for this given connection for this multi-connection/single-connection code-check.
        /// </summary>
        public string MaxUfCriterionRef { get; set; }
    }
}
