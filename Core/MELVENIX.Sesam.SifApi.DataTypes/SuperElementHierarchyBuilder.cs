using System;
using System.Collections.Generic;
using System.Diagnostics;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Builds a <see cref="SuperElementHierarchy"/> tree from flat
/// <see cref="Hierarch"/> and <see cref="Hsuptran"/> cards.
/// Depth-first composition of 4x4 transformation matrices:
/// R_composed = R_local_child × R_composed_parent.
/// </summary>
public static class SuperElementHierarchyBuilder
{
    private static readonly double[] Identity4X4 = new double[]
    { 1, 0, 0, 0,
         0, 1, 0, 0,
         0, 0, 1, 0,
         0, 0, 0, 1 };

    // ── Entry points ───────────────────────────────────────────────

    /// <summary>
    /// Build from raw SIF data records of HIERARCH and HSUPTRAN cards.
    /// </summary>
    public static ISuperElementHierarchy Build(List<ISifData> hierarchSifData, List<ISifData> hsuptranSifData)
    {
        var hierarchCards = ParseCards<Hierarch>(hierarchSifData);
        var hsuptranCards = ParseCards<Hsuptran>(hsuptranSifData);
        return Build(hierarchCards, hsuptranCards);
    }

    /// <summary>
    /// Build from already-parsed card objects.
    /// </summary>
    public static ISuperElementHierarchy Build(IEnumerable<Hierarch> hierarchCards, IEnumerable<Hsuptran> hsuptranCards)
    {
        // Transforms must be indexed before nodes are created, since each node resolves its local
        // matrix at construction.
        var transforms = IndexTransforms(hsuptranCards);
        var (nodes, childRefs, root) = CreateNodes(hierarchCards, transforms);

        // Linking must finish before composition, because the depth-first walk follows Children
        // only.
        LinkParentChild(nodes, childRefs);
        // The parsed card count caps the walk, so a cycle fails fast and does not recurse without
        // end.
        ComposeTransforms(root, nodes.Count);

        return AssembleResult(root);
    }

    // ── Card parsing ───────────────────────────────────────────────

    private static List<T> ParseCards<T>(List<ISifData> sifData) where T : Card, new()
    {
        var result = new List<T>(sifData.Count);
        foreach (var data in sifData)
        {
            var card = new T();
            card.Initialize(data.Data);
            result.Add(card);
        }
        return result;
    }

    // ── Sub-steps ──────────────────────────────────────────────────

    /// <summary>Hsuptran cards indexed by ITREF for quick lookup.</summary>
    private static Dictionary<int, double[]> IndexTransforms(IEnumerable<Hsuptran> hsuptranCards)
    {
        var dict = new Dictionary<int, double[]>();
        // A duplicate ITREF keeps the last card's matrix, with no error.
        foreach (var hs in hsuptranCards)
            dict[hs.Itref] = hs.T;
        return dict;
    }

    /// <summary>
    /// Creates one <see cref="SuperElementNode"/> per HIERARCH card and
    /// returns the node map, a separate child-reference map, and the root node.
    /// Child references are stored separately because <see cref="SuperElementNode.Children"/>
    /// is read-only after construction.
    /// </summary>
    private static (Dictionary<int, SuperElementNode> Nodes, Dictionary<int, int[]> ChildRefs, SuperElementNode Root)
        CreateNodes(IEnumerable<Hierarch> hierarchCards, Dictionary<int, double[]> transforms)
    {
        var nodes = new Dictionary<int, SuperElementNode>();
        var childRefs = new Dictionary<int, int[]>();
        SuperElementNode? root = null;

        foreach (var h in hierarchCards)
        {
            var local = GetTransformationMatrix(h.Itref, transforms);
            var node = new SuperElementNode(h.Ihref, h.Iselty, h.Indsel, h.Islevl, local);
            // A duplicate IHREF replaces the earlier node and its child list. With several
            // IHPREF=0 cards, the last one read becomes root.
            nodes[h.Ihref] = node;
            childRefs[h.Ihref] = h.Ihsref ?? Array.Empty<int>();

            if (h.Ihpref == 0)
                root = node;
        }

        if (root == null)
            throw new InvalidOperationException("No root HIERARCH node found (IHPREF = 0). The hierarchy data is inconsistent.");

        return (nodes, childRefs, root);
    }

    /// <summary>Connects parent → child using child-reference IHREFs.</summary>
    private static void LinkParentChild(
        Dictionary<int, SuperElementNode> nodes,
        Dictionary<int, int[]> childRefs)
    {
        foreach (var kvp in childRefs)
        {
            // Every key here came from CreateNodes, so this lookup cannot miss.
            var parent = nodes[kvp.Key];

            foreach (int childIhref in kvp.Value)
            {
                // An unknown child is skipped with a trace warning, so a partly broken hierarchy
                // still builds.
                if (nodes.TryGetValue(childIhref, out var child))
                {
                    child.Parent = parent;
                    parent.AddChild(child);
                }
                else
                {
                    Trace.TraceWarning("HIERARCH IHREF={0} references unknown child IHREF={1} — skipped.", kvp.Key, childIhref);
                }
            }
        }
    }

    /// <summary>
    /// Walks the tree depth-first setting <see cref="SuperElementNode.ComposedTransformation"/>,
    /// <see cref="SuperElementNode.IsMirrored"/>, and detecting cycles.
    /// </summary>
    private static void ComposeTransforms(SuperElementNode root, int expectedNodeCount)
    {
        // The root has no parent, so its composed matrix is its local one, which is identity when
        // ITREF is 0 or unmatched.
        root.ComposedTransformation = root.LocalTransformation;
        root.IsMirrored = CheckMirrored(root.LocalTransformation.T);
        var visited = new HashSet<int> { root.Ihref };
        ComposeDfs(root, visited, expectedNodeCount);
    }

    private static SuperElementHierarchy AssembleResult(SuperElementNode root)
    {
        var allNodes = new List<ISuperElementNode>();
        var distinctTypes = new HashSet<int>();
        CollectBreadthFirst(root, allNodes, distinctTypes);

        var byIhref = new Dictionary<int, ISuperElementNode>(allNodes.Count);
        foreach (var n in allNodes) byIhref[n.Ihref] = n;

        var firstLevel = new List<ISuperElementNode>(root.Children);

        return new SuperElementHierarchy(root, byIhref, firstLevel, allNodes, distinctTypes);
    }

    // ── Helpers ────────────────────────────────────────────────────

    /// <summary>
    /// Resolves a <see cref="TransformationMatrix"/> for an ITREF.
    /// <list type="bullet">
    ///   <item>ITREF = 0 → identity (root node without offset)</item>
    ///   <item>ITREF ≠ 0 with matching HSUPTRAN → transform from that card</item>
    ///   <item>ITREF ≠ 0 without matching HSUPTRAN → identity</item>
    /// </list>
    /// </summary>
    private static TransformationMatrix GetTransformationMatrix(
        int itref,
        Dictionary<int, double[]> transforms)
    {
        // An unmatched ITREF silently falls back to identity and keeps the ITREF, so a missing
        // HSUPTRAN card places the part at its parent's origin.
        if (itref == 0 || !transforms.TryGetValue(itref, out var data))
            return new TransformationMatrix(itref, Identity4X4, true);
        return new TransformationMatrix(itref, data, true);
    }

    /// <summary>
    /// Walks children depth-first and sets composed transform.
    /// Throws if a cycle is detected (visited cap exceeded).
    /// </summary>
    private static void ComposeDfs(SuperElementNode parent, HashSet<int> visited, int expectedNodeCount)
    {
        foreach (SuperElementNode child in parent.Children)
        {
            // Reaching an IHREF twice means a cycle or a node listed under two parents. Both are
            // rejected.
            if (!visited.Add(child.Ihref))
                throw new InvalidOperationException(
                    $"Cycle detected in superelement hierarchy: IHREF {child.Ihref} visited twice during DFS.");

            if (visited.Count > expectedNodeCount)
                throw new InvalidOperationException(
                    $"Hierarchy DFS visited more nodes ({visited.Count}) than expected ({expectedNodeCount}). Possible cycle.");

            // Child local is applied first, then the parent's composed matrix: composed = parent
            // * child. Reversing the operands puts offsets in the wrong frame.
            var composedData = MultiplyColumnMajor4x4(parent.ComposedTransformation.T, child.LocalTransformation.T);
            // ITREF 0 marks a composed matrix that belongs to no card.
            child.ComposedTransformation = new TransformationMatrix(0, composedData, true);
            // Checked on the composed matrix, so two mirrored levels cancel and give false.
            child.IsMirrored = CheckMirrored(composedData);

            ComposeDfs(child, visited, expectedNodeCount);
        }
    }

    /// <summary>
    /// 4×4 column-major matrix multiplication A × B (both in column-major order).
    /// </summary>
    internal static double[] MultiplyColumnMajor4x4(double[] a, double[] b)
    {
        var result = new double[16];
        for (int c = 0; c < 4; c++)
        {   // result column
            // Column-major layout: element (row r, col c) sits at index c*4+r, and the translation
            // is at 12, 13 and 14.
            int idx = c * 4;
            for (int r = 0; r < 4; r++)
            {   // result row
                double sum = 0;
                for (int k = 0; k < 4; k++)
                {   // inner dimension
                    // a[k*4+r] = element at row=r, col=k (column-major)
                    // b[idx+k] = element at row=k, col=c
                    sum += a[k * 4 + r] * b[idx + k];
                }
                result[idx + r] = sum;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns <c>true</c> when the 3×3 rotation part of the column-major
    /// 4×4 matrix has negative determinant (mirrored / improper rotation).
    /// </summary>
    internal static bool CheckMirrored(double[] t)
    {
        // 3×3 rotation block in column-major order:
        // [ t[0]  t[4]  t[8]  ]
        // [ t[1]  t[5]  t[9]  ]
        // [ t[2]  t[6]  t[10] ]
        double det =
            t[0] * (t[5] * t[10] - t[6] * t[9]) -
            t[4] * (t[1] * t[10] - t[2] * t[9]) +
            t[8] * (t[1] * t[6] - t[2] * t[5]);
        // A determinant of exactly 0 (degenerate block) counts as not mirrored. Example:
        // diag(-1,1,1) gives det -1, which is mirrored.
        return det < 0;
    }

    /// <summary>Breadth-first walk of the tree to gather all nodes and distinct types.</summary>
    private static void CollectBreadthFirst(ISuperElementNode root, List<ISuperElementNode> allNodes, HashSet<int> distinctTypes)
    {
        var queue = new Queue<ISuperElementNode>();
        queue.Enqueue(root);

        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            // Breadth-first order means AllNodes starts with the root and lists each level before
            // the next.
            allNodes.Add(node);
            distinctTypes.Add(node.SuperElementType);

            foreach (var child in node.Children)
                queue.Enqueue(child);
        }
    }
}
