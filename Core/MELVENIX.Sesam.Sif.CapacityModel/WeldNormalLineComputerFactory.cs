/*
 * Returns a new WeldNormalLineComputer, typed as IWeldNormalLineComputer, on each call.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class WeldNormalLineComputerFactory
    {
        public static IWeldNormalLineComputer Create( )
        {
            return new WeldNormalLineComputer();
        }
    }
}
