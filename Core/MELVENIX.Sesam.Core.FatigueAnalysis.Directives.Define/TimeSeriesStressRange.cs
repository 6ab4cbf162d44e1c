namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls how a fatigue stress time series should be sorted
/// </summary>
/// <remarks>
///<p><b>Note:</b>Sorting time series can be time consuming!</p>
///<li>
///The algorithm used for sorting time series is the Rainflow counting algorithm.
/// Please see SESAM RAMS and FLS manual for details
///</li>
/// </remarks>
public enum TimeSeriesStressRange
{
    /// <summary>
    /// Does not output any data from sorting of the time series.
    /// </summary>
    Off,
    /// <summary>
    /// Output number of cycles for a certain range, i.e. (ND(I),SD(I),)2\*(SD(I)+SD(I+1)+...SDMAX) which is the classical 'rainflow' counting procedure.
    /// </summary>
    Sorted,
    /// <summary>
    /// Output between any subsequent maxima.
    /// </summary>
    UnSorted
}
