namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Item type stored in QuadTree. The width and height passed in are full sizes and are halved
    /// inside the Quad.
    /// </summary>
    public class QuadTreeNodeData : IQuadIndex
    {
        /// <summary>
        /// Holds the allocated Id and its rectangle boundary
        /// </summary>
        public QuadTreeNodeData(int nodeNumber, double x, double y, double width, double height)
        {
            NodeNumber = nodeNumber;
            Rectangle = QuadFactory.Create(nodeNumber, x, y, width, height);
        }
        public int NodeNumber { get; }
        public IBound Rectangle { get; }

    }

}
