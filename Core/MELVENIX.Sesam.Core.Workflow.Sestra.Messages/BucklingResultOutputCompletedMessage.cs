/*
 * Message carrying a run id and the numbers of capacity models, connections and result cases that
 * buckling result output processed.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class BucklingResultOutputCompletedMessage
    {
        public string RunId { get; set; }
        public int NumberOfCapacityModelsProcessed { get; set; }
        public int NumberOfConnectionsProcessed { get; set; }
        public int NumberOfResultCasesProcessed { get; set; }
    }
}
