namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Reference to a node and its 2D bound in space. Also positioned in Quadtree
    /// </summary>
    public interface IQuadIndex
    {
        /// <summary>
        /// Gets node number
        /// </summary>
        int NodeNumber { get; }

        /// <summary>
        /// Gets rectangle
        /// </summary>
        IBound Rectangle { get; }
    }
}
