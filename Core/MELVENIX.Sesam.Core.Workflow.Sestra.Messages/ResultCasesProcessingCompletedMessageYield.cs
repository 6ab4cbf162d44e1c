/*
 * Reports, for one run ID, how many result cases were processed and the ID of the last one.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class ResultCasesProcessingCompletedMessageYield
{
    public int NumberOfResultCasesProcessed { get; set; }

    public string RunId { get; set; }

    public int LastResultCaseId { get; set; }
}
