/*
 * Node counterpart of IElementSets: two-way node id maps and lookup of a node's sets.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping;

public interface INodeSets
{
    IDictionary<int, int> InternalToExternalNodeIds { get; }

    IDictionary<int, int> ExternalToInternalNodeIds { get; }

    IEnumerable<string> FindNodeSets(int internalNodeId);
}
