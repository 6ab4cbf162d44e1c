/*
 * Exposes a tree of super element nodes: the root, lookup by ihref, first-level and all nodes, the
 * deepest level, the node count and the distinct super element types.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    public interface ISuperElementHierarchy
    {
        ISuperElementNode Root { get; }
        ISuperElementNode GetNode(int ihref);
        IReadOnlyList<ISuperElementNode> FirstLevelNodes { get; }
        IReadOnlyList<ISuperElementNode> AllNodes { get; }
        int MaxLevel { get; }
        int NodeCount { get; }
        IReadOnlySet<int> DistinctSuperElementTypes { get; }
    }
}
