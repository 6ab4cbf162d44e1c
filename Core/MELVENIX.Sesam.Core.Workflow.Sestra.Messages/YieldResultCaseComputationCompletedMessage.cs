/*
 * Reports how many elements were computed for one result case of a run, and whether that was the
 * first result case.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class YieldResultCaseComputationCompletedMessage
{
    public int NumberOfElementsComputed { get; set; }

    public int ResultCaseId { get; set; }

    public string RunId { get; set; }

    public bool IsFirstResultCase { get; set; }
}
