namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

/// <summary>
/// Controls the selection of which type of time period to apply for fatigue life
/// estimation.
/// <p/> This serves as a base for calculating local editing of the parameter.
/// </summary>
public enum TimeHistoryFatigueTimeSelection
{
    /// <summary>
    /// The unit time should be applied.
    /// <p/>Notice that the damage and fatigue life should be multiplied with the unit time to get the total for the time series being analysed, 
    /// i.e. the real life in years is given by F = UNIT-TIME * DAMAGE
    /// </summary>
    UnitTime,
    /// <summary>
    /// The time period extracted from the time series is to be used.
    /// </summary>
    TimeSeriesDuration,
    /// <summary>
    /// Year applied for fatigue life estimation.
    /// </summary>
    UnitYear,
    /// <summary>
    /// Calculates the time factor needed for the total ime series to result in a target accumulated damage of 1.0 (DFF).
    /// <p/>Notice that the accumulated damage for the timer series being analysed is given in the output.
    /// </summary>
    TargetFatigueLife,
    /// <summary>
    /// User specified time scaling factor applied to the timer series being analysed to get real life in years (UNIT-TIME), 
    /// i.e. F = UNIT-TIME * DAMAGE
    /// </summary>
    UserTime,
}
