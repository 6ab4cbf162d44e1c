namespace GALDALOR.Sesam.Commons.ElementModel {
    using System;
    using System.Collections.Generic;
    using OBBEBEX.One.Geometry;
    using GALDALOR.Sesam.Commons.Geometry.Evaluation;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// This class represents panels with mass and pressure fields of various types.
    /// </summary>
    public abstract class Panel : Element {
        #region Members

        #endregion Members


        /// <summary>
        /// Gets center points of elements.
        /// </summary>
        /// <param name="parent"> The super element that contains the element definition. </param>
        /// <param name="llc"> Load case number. </param>
        /// <returns> Center point. </returns>
        public abstract Point3D[] GetCenterPoints(SuperElement parent, int llc);

        /// <summary>
        /// Returns the faces array of the element.
        /// </summary>
        /// <returns> The index array. </returns>
        protected abstract int[,] GetFaceArray();

        /// <summary>
        /// Returns the line array of the element.
        /// </summary>
        /// <returns> The index array. </returns>
        protected abstract int[,] GetLineArray();

        /// <summary>
        /// Shared by every panel subclass. It is assignable only inside Panel and null until then.
        /// </summary>
        public Matrix3D LocalTransformation {
            // The getter returns the stored value unchanged.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetReferences(ElementDataReference elref, SuperElementLoader temporaryData) => base.SetReferences(elref, temporaryData);

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int[] GetLines(int llc) {
            // Panels report null center lines for every load case, so drawing code must skip the
            // null.
            return null;
        }

        /// <summary>
        /// Gets triangle array for element.
        /// </summary>
        /// <returns> Index Array. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual int[] GetTriangleArray() {
            // Derived panels override this to supply their own triangle index list. The base
            // returns null.
            return null;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int[] GetTrianglesInternal(bool reverse) {
            // The reverse flag has no effect on the result here; null is returned either way.
            return null;
        }

        /// <exclude />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<LabelPosition> GetLabelPositions(SuperElement parent, int loadCase) {
            // One label per line of the panel, in the order of Lines, so a panel with no lines
            // gets no labels.
            foreach (int[] line in this.Lines) {
                // The offset is always the origin, so labels of different lines coincide.
                var point = new Point3D(0, 0, 0);

                // Each label is named after the node at the first index of its line, so two lines
                // that start at the same node give duplicate label texts.
                yield return new LabelPosition {
                    text = this.Nodes[line[0]].Name,
                    offset = point,
                };
            }
        }
    }
}
