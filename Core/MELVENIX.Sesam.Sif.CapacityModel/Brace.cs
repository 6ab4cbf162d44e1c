/*
 * Implements IBrace with no state or behaviour of its own.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class Brace : IBrace
    {
        public Brace()
        {
        }
    }
}
