/*
 * Describes one node in the super element tree: its ihref, type, repeat index and level, its local
 * and composed transformations, a mirrored flag, and links to its parent and children.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    public interface ISuperElementNode
    {
        int Ihref { get; }
        int SuperElementType { get; }
        int RepeatIndex { get; }
        int Level { get; }
        TransformationMatrix LocalTransformation { get; }
        TransformationMatrix ComposedTransformation { get; }
        bool IsMirrored { get; }
        ISuperElementNode Parent { get; }
        IReadOnlyList<ISuperElementNode> Children { get; }
    }
}
