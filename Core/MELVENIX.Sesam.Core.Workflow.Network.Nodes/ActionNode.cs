/*
 * Adapts a single Action<T> into an analysis network node by handing it to the inherited
 * DefineAction during construction.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network.Nodes
{
    using System;

    public class ActionNode<T> : AnalysisNetworkNode
    {
        public ActionNode(Action<T> action)
            : base(false)
        {
            this.DefineAction(action);
        }
    }
}
