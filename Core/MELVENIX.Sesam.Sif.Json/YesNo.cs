/*
 * Yes/no flag that is serialized to JSON as the string "No" or "Yes".
 */
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum YesNo
    {
        No, Yes
    }
}
