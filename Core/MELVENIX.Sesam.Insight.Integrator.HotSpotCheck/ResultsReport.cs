using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;

/// <summary>
/// Top-level shape of a results report.
/// </summary>
public record ResultsReport
{
    /// <summary>
    /// Version of report
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Attributes produced in reports
    /// </summary>
    public ICollection<AttributeDefinition> AttributeDefinitions { get; set; }

    /// <summary>
    /// Possible values of attributes
    /// </summary>
    public ICollection<AttributeValue> AttributeValues { get; set; }

    /// <summary>
    /// Properties of the structure and data in the report
    /// </summary>
    public ICollection<Property> Properties { get; set; }

    /// <summary>
    /// List of result set types
    /// </summary>
    public ICollection<ResultSetType> ResultSetTypes { get; set; }

    /// <summary>
    /// List of results
    /// </summary>
    public ICollection<Result> Results { get; set; }
}
