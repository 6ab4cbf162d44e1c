/*
 * Node whose only interface is the given function from TIn to TOut.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes;

public class FunctionNode<TIn, TOut> : AnalysisNetworkNode
{
    public FunctionNode(Func<TIn, TOut> function) : base()
    {
        DefineFunction(function);
    }
}
