/*
 * Declares an empty class whose constructor does nothing and which holds no state.
 */
using System.Text.Json;

using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class IdentifyBasicEntities
    {
        public IdentifyBasicEntities()
        {
        }
    }
}
