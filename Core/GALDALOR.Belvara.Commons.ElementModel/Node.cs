using OBBEBEX.One.Geometry;
using System.Linq;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Node data whose setters are internal, so only this assembly fills them in.
    /// </summary>
    public class Node
    {
        private int[] degreesOfFreedom;
        private int externalNodeNumber;
        private double[] mass;
        private int nodeNumber;
        private Point3D position;

        /// <summary>
        /// ID references to deegrees of freedon in each node
        /// </summary>
        /// <remarks>Starts indexing at 0 from first degree of freedom.</remarks>
        public int[] DegreesOfFreedom { get => degreesOfFreedom; internal set => degreesOfFreedom = value; } 
        /// <summary>
        /// Kept separately from NodeNumber, so the two numbers can differ; ToString prints both.
        /// </summary>
        public int ExternalNodeNumber { get => externalNodeNumber; internal set => externalNodeNumber = value; }
        public double[] Mass { get => mass; internal set => mass = value; }
        public int NodeNumber { get => nodeNumber; internal set => nodeNumber = value; }
        /// <summary>
        /// Point3D comes from OBBEBEX.One.Geometry.
        /// </summary>
        public Point3D Position { get => position; internal set => position = value; }

        /// <summary>The node's label: its external number.</summary>
        public string Name => ExternalNodeNumber.ToString();

        /// <summary>A node stands for its external number where a node number is asked for.</summary>
        public static implicit operator int(Node node) => node.ExternalNodeNumber;

        public override string ToString()
        {
            return $"Node number: {NodeNumber}, External number: {ExternalNodeNumber}";
        }
    }
}
