namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Reference to a node and its 3D bound in space. Also positioned in Octtree
    /// </summary>
    public interface IOctIndex
    {
        /// <summary>
        /// Gets node number
        /// </summary>
        int NodeNumber { get; }

        /// <summary>
        /// Gets bounding box
        /// </summary>
        IBound Box { get; }
    }
}
