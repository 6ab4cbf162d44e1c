/*
 * Reports, for one run, a list of element number and value pairs and the result cases processed.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

public class YieldResultOutputCompletedMessage
{
    public string RunId { get; set; }

    public List<(int elementNumber, double iTg1)>? MaxElementYieldResults { get; set; }

    public List<int>? ResultCasesProcessed { get; set; }
}
