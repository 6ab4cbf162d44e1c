using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Concrete node in the <em>SUPELM</em> substructural hierarchy tree.
/// Holds the local (relative to parent) and composed (global) transformations,
/// hierarchy level, and mirror flag.
/// <para>
/// The mutable <see cref="ComposedTransformation"/>, <see cref="IsMirrored"/>,
/// and <see cref="Parent"/> properties are set internally by
/// <see cref="SuperElementHierarchyBuilder"/> via the internal-scope setter
/// — the class is not meant for direct construction.
/// </para>
/// </summary>
public sealed class SuperElementNode : ISuperElementNode
{
    /// <summary>
    /// Filled only through AddChild by the builder. Callers see it through a read-only view.
    /// </summary>
    private readonly List<ISuperElementNode> _children = new();

    internal SuperElementNode(
        int ihref,
        int superElementType,
        int repeatIndex,
        int level,
        TransformationMatrix localTransformation)
    {
        Ihref = ihref;
        SuperElementType = superElementType;
        RepeatIndex = repeatIndex;
        Level = level;
        LocalTransformation = localTransformation;
    }

    public int Ihref { get; }
    public int SuperElementType { get; }
    public int RepeatIndex { get; }
    public int Level { get; }

    public TransformationMatrix LocalTransformation { get; }

    /// <summary>
    /// Set by the builder after DFS composition. All zero (default) only before build completes.
    /// </summary>
    public TransformationMatrix ComposedTransformation { get; internal set; }

    /// <summary>
    /// True when the composed rotation has negative determinant, that is, an odd number of
    /// reflections down the chain.
    /// </summary>
    public bool IsMirrored { get; internal set; }

    /// <summary>
    /// Set by the builder when linking tree relationships.
    /// </summary>
    public ISuperElementNode? Parent { get; internal set; }

    /// <summary>
    /// Exposes the live list, so later AddChild calls are visible to existing readers.
    /// </summary>
    public IReadOnlyList<ISuperElementNode> Children => _children;

    // ── Internal ───────────────────────────────────────────────

    internal void AddChild(SuperElementNode child) => _children.Add(child);

    public override string ToString() =>
        $"SuperElementNode IHREF={Ihref} ISELTY={SuperElementType} ISLEVL={Level} Children={_children.Count}";
}
