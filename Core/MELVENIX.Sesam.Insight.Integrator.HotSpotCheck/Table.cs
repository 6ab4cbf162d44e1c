/*
 * Named table of result rows, serialized with the keys "cols" and "rows".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

public record Table
(
    [property: JsonPropertyName("cols")] string[] Columns,
    [property: JsonPropertyName("rows")] IEnumerable<object[]> Rows,
    string Name = null
);
