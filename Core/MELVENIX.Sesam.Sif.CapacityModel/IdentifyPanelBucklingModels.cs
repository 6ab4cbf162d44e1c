/*
 * Declares an empty class with a no-op constructor and no other members.
 */
using MELVENIX.Sesam.Sif.Json;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class IdentifyPanelBucklingModels
    {
        public IdentifyPanelBucklingModels()
        {
        }
    }
}
