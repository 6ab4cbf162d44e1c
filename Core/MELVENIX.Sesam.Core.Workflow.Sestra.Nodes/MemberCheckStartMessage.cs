namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Triggers the execution of the member check gRPC call on the receiving node.
    /// </summary>
    public class MemberCheckStartMessage
    {
    }
}
