namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls which text format should be used for intermediate outputs.
/// </summary>
public enum IntermediateOutputTextFormat
{
    /// <summary>
    /// No intermediate output data.
    /// </summary>
    None,
    /// <summary>
    /// Comma-separated column values.
    /// </summary>
    Csv,
    /// <summary>
    /// Columns separated by fixed length fields.
    /// </summary>
    Dat
}
