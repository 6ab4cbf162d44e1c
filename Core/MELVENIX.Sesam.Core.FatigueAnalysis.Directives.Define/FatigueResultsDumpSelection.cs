namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls which kind of fatigue results info to dump to file.
/// </summary>
public enum FatigueResultsDumpSelection
{
    /// <summary>
    /// dump to the named file.
    /// </summary>
    FileName,
    /// <summary>
    /// new or old status of dump file
    /// </summary>
    FileStatus,
    /// <summary>
    /// output file containing fatigue damage versus time curves.
    /// </summary>
    TimeFatigueDamage,
    /// <summary>
    /// output the worst-case (longest) stress time series for each element of the FEM to separate files.
    /// </summary>
    FatigueStressTimeSeries,
    /// <summary>
    /// output the ranges and the associated number of cycles for user specified (or all)
    /// elements given in the *TIME-SERIES-ELEMENT input.
    /// </summary>
    TimeSeriesStressRanges,
}
