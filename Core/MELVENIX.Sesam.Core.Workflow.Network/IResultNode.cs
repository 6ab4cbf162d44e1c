/*
 * Node that also yields its collected result asynchronously.
 */
using MELVENIX.Sesam.Core.Workflow.Contracts;

namespace MELVENIX.Sesam.Core.Workflow.Network;
public interface IResultNode: IAnalysisNetworkNode
{
    Task<object?> GetResultAsync();
}
