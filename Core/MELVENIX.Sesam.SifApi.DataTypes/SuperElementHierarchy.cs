/*
 * Holds a finished tree of substructure nodes and answers lookups on it: the root, a node by
 * IHREF, the root's direct children, every node and the set of type codes. All collections arrive
 * precomputed through the internal constructor and are returned as stored, while the count and
 * level are derived on read.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Immutable hierarchy of SUPELM substructural elements built from
/// HIERARCH and HSUPTRAN cards.
/// </summary>
public sealed class SuperElementHierarchy : ISuperElementHierarchy
{
    private readonly Dictionary<int, ISuperElementNode> _byIhref;
    private readonly IReadOnlyList<ISuperElementNode> _firstLevel;
    private readonly IReadOnlyList<ISuperElementNode> _allNodes;

    /// <summary>
    /// Keeps the passed collections by reference without copying, so the caller must not change
    /// them afterwards.
    /// </summary>
    internal SuperElementHierarchy(
        ISuperElementNode root,
        Dictionary<int, ISuperElementNode> byIhref,
        IReadOnlyList<ISuperElementNode> firstLevel,
        IReadOnlyList<ISuperElementNode> allNodes,
        IReadOnlySet<int> distinctTypes)
    {
        Root = root;
        _byIhref = byIhref;
        _firstLevel = firstLevel;
        _allNodes = allNodes;
        DistinctSuperElementTypes = distinctTypes;
    }

    public ISuperElementNode Root { get; }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an IHREF that has no entry.
    /// </summary>
    public ISuperElementNode GetNode(int ihref) => _byIhref[ihref];

    public IReadOnlyList<ISuperElementNode> FirstLevelNodes => _firstLevel;

    public IReadOnlyList<ISuperElementNode> AllNodes => _allNodes;

    /// <summary>
    /// Reads the root node's level instead of scanning the nodes.
    /// </summary>
    public int MaxLevel => Root.Level;

    public int NodeCount => _allNodes.Count;

    public IReadOnlySet<int> DistinctSuperElementTypes { get; }

    public override string ToString() =>
        $"SuperElementHierarchy Nodes={NodeCount} MaxLevel={MaxLevel} Types=[{string.Join(",", DistinctSuperElementTypes)}]";
}
