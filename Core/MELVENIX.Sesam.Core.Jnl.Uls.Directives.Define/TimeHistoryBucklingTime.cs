/*
 * Declares the time-window contract shared by the time history directives and a Define directive
 * for buckling time. The constructor opens the window to the full double range with a step
 * interval of 1 and UnitTime selection, so an instance whose times are never set covers every
 * finite time. ToString writes only the selection keyword.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

#region Time History Buckling Time

#region Enums
/// <summary>
/// Option for time history buckling time selection
/// </summary>
public enum TimeHistoryBucklingTimeSelection
{
    UnitTime
}

/// <summary>
/// Defines the interface for time history directive.
/// </summary>
public interface ITimeHistoryDirective
{
    double TimeStart { get; }
    double TimeEnd { get; }
}
#endregion


/// <summary>
/// A Define Time History Buckling Time directive.
/// </summary>
public class TimeHistoryBucklingTimeDirective : ExecutionDirective<IDefinable>, IDefinable, ITimeHistoryDirective
{
    public TimeHistoryBucklingTimeDirective()
    {
        this.TimeStart = double.MinValue;
        this.TimeEnd = double.MaxValue;
        this.Selection = TimeHistoryBucklingTimeSelection.UnitTime;
        this.TimeStepInterval = 1;
    }

    public TimeHistoryBucklingTimeSelection Selection { get; set; }

    public double TimeStart { get; set; }

    public double TimeEnd { get; set; }

    public int TimeStepInterval { get; set; }

    public double ExposureInYears { get; set; }

    public override string GetMoniker()
    {
        return "TIME-HISTORY-BUCKLING-TIME";
    }

    public override string ToString()
    {
        string selection;
        if(this.Selection == TimeHistoryBucklingTimeSelection.UnitTime)
        {
            selection = "UNIT-TIME";
        }
        else
        {
            // UnitTime is the only enum member, so this branch runs only for a value cast outside
            // it and leaves an empty keyword; the result ends with a space either way.
            selection = string.Empty;
        }
        return $"{base.ToString()} {selection} ";
    }
}
#endregion
