namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Options for output of results.
/// </summary>
public struct ResultOutputConfiguration
{
    //Elementstress
    /// <summary>
    /// Only output usage factors and omit the rest of the load cases.
    /// </summary>
    public bool UsageFactorsOnly { get; set; }

    /// <summary>
    /// Limit usage factor output.
    /// </summary>
    public double ResultOutputUfThreshold { get; set; }

    /// <summary>
    /// Only output max results.
    /// </summary>
    public bool MaxResult { get; set; }
}
