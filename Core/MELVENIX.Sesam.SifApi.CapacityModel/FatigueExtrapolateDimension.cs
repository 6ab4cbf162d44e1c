/*
 * Pairs a fixed node number with a dimension that can be changed after construction.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public class FatigueExtrapolateDimension
    {
        public FatigueExtrapolateDimension(int nodeNumber, double dimension)
        {
            NodeNumber = nodeNumber;
            Dimension = dimension;
        }

        public int NodeNumber { get; }

        public double Dimension { get; set; }
    }
}
