namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls which stress time series should be outputted.
/// </summary>
public enum FatigueStressTimeSeries
{
    /// <summary>
    /// Don't output the worst-case (longest) stress time series for each 
    /// element or each hotspot of the FE model to a separate file.
    /// </summary>
    Off,
    /// <summary>
    /// Output the worst-case (longest) stress time series.
    /// </summary>
    WorstHotspot,
    /// <summary>
    /// Output the worst-case (longest) stress time series for each element 
    /// or each hotspot of the FE model to a separate file.
    /// </summary>
    AllHotspots,
}
