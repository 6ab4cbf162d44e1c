using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Tests presence of corner(node) - enough for Node sets! 
    /// Note: Although within the qTree structure used for this purpose nodes are, by design, kept off the edge of the bounding rectangle, finite element models 
    /// may contain elements located on the bounding rectangle edge or outside of it. In such cases parts of these elements will come into the quad containment tests. 
    /// Weak containment, like shape? is enough for such cases.
    /// </summary>
    public interface IBound
    {
        /// <summary>
        /// Elements may extend past a quad, so a partial overlap has to be detectable separately
        /// from full containment.
        /// </summary>
        bool Intersects(IBound other);
        bool Contains(IBound other);

        /// <summary>
        /// These are half-extents measured from Centre, so the full width is twice XDimHalf.
        /// </summary>
        double XDimHalf { get; }
        double YDimHalf { get; }
        double ZDimHalf { get; }
        Point Centre { get; }
        void ComputeWandH(IBound other, out double w, out double h, out double z);
    }
}
