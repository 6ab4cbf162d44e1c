namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    /// <summary>
    /// Published once every buckling run has written and aggregated its results.
    /// </summary>
    public class BucklingRunsCompletedMessage
    {
    }
}
