/*
 * Tension field anchoring options, which are serialized to JSON by name rather than by number.
 */
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum TensionFieldType
    {
        None,
        InternallyAnchored,
        ExternallyAnchored
    }
}
