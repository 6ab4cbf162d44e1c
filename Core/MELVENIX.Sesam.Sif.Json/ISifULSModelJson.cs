/*
 * Read-only contract that exposes a single capacity model property.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifULSModelJson
    {
        public EntSGCMn CapacityModel { get; }
    }
}
