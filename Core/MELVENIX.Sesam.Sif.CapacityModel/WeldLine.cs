/*
 * Holds a weld line direction array as given, without copying or normalizing it.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class WeldLine : IWeldLine
    {
        public WeldLine( double[] direction )
        {
            Direction = direction;
        }
        public double[] Direction { get; }
    }
}
