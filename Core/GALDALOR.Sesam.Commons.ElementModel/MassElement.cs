/*
 * Gives mass-only elements a node-count lookup and one display label per node, each carrying the
 * node's name with a zero offset.
 */
namespace GALDALOR.Sesam.Commons.ElementModel {
    using OBBEBEX.One.Geometry;

    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// This class represents elements with mass but without stiffness
    /// characteristics.
    /// </summary>
    public abstract class MassElement : Element {
        #region Constructors

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetNumberOfNodes(int eltyp) {
            // Every element type number yields zero nodes here.
            return 0;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<LabelPosition> GetLabelPositions(SuperElement parent, int loadCase) {
            // The iterator runs only when enumerated, so Nodes is read then; an empty Nodes yields
            // no labels.
            for (int i = 0; i < this.Nodes.Length; i++) {
                var position = new Point3D(0, 0, 0);

                yield return new LabelPosition {
                    text = this.Nodes[i].Name,
                    offset = position,
                };
            }
        }
        #endregion Constructors
    }
}
