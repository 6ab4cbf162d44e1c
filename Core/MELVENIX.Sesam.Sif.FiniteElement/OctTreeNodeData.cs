namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Item type stored in OctTree. Box is the node's bounding box, and its centre Id equals
    /// NodeNumber.
    /// </summary>
    public class OctTreeNodeData : IOctIndex
    {
        /// <summary>
        /// Holds the allocated Id and its Oct boundary
        /// </summary>
        public OctTreeNodeData(int nodeNumber, double x, double y, double z, double xDim, double yDim, double zDim)
        {
            NodeNumber = nodeNumber;
            Box = OctFactory.Create(nodeNumber, x, y, z, xDim, yDim, zDim);
        }
        public int NodeNumber { get; }
        public IBound Box { get; }

    }

}
