/*
 * Definable directive setting the time window and exposure used for time history fatigue: a
 * selection mode, start and end times, a step interval and the exposure in years. The constructor
 * sets USER-TIME, the widest possible window and step 1. ToString writes the mode, the years for
 * USER-TIME only, and then the window.
 */
using System.Globalization;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

public class TimeHistoryFatigueTime : ExecutionDirective<IDefinable>, IDefinable
{
    public TimeHistoryFatigueTime()
    {
        // double.MinValue and double.MaxValue leave the window open at both ends until real times
        // are set; they print as very large exponent numbers.
        TimeStart = double.MinValue;
        TimeEnd = double.MaxValue;
        Selection = TimeHistoryFatigueTimeSelection.UserTime;
        TimeStepInterval = 1;
    }

    public TimeHistoryFatigueTimeSelection Selection { get; set; }
    public double TimeStart { get; set; }
    public double TimeEnd { get; set; }
    public int TimeStepInterval { get; set; }
    public double ExposureInYears { get; set; }

    public override string GetMoniker() => "TIME-HISTORY-FATIGUE-TIME";

    public override string ToString()
    {
        // An unlisted selection writes an empty mode token, which leaves a double space after the
        // base text.
        var selection = Selection switch
        {
            TimeHistoryFatigueTimeSelection.UnitTime => "UNIT-TIME",
            TimeHistoryFatigueTimeSelection.TimeSeriesDuration => "TIME-SERIES-DURATION",
            TimeHistoryFatigueTimeSelection.UnitYear => "UNIT-YEAR",
            TimeHistoryFatigueTimeSelection.TargetFatigueLife => "TARGET-FATIGUE-LIFE",
            TimeHistoryFatigueTimeSelection.UserTime => "USER-TIME",
            _ => string.Empty
        };

        // Written as the journal gives it: USER-TIME takes its exposure years, then come the start
        // and end times and the step interval.
        var years = Selection == TimeHistoryFatigueTimeSelection.UserTime ? " " + ExposureInYears.ToString(CultureInfo.InvariantCulture) : string.Empty;
        // Invariant formatting keeps dot decimals: USER-TIME with 25 years, start 0, end 10.5 and
        // step 1 ends in "USER-TIME 25 0 10.5 1".
        return FormattableString.Invariant($"{base.ToString()} {selection}{years} {TimeStart} {TimeEnd} {TimeStepInterval}");
    }
}
