/*
 * Define directive for yield time with the same fields, defaults and text layout as the buckling
 * time directive, reusing its selection enum and the ITimeHistoryDirective window contract; only
 * the moniker differs.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

#region Time History Yield Time

/// <summary>
/// A Define Time History Yield Time directive.
/// </summary>
public class TimeHistoryYieldTimeDirective : ExecutionDirective<IDefinable>, IDefinable, ITimeHistoryDirective
{
    public TimeHistoryYieldTimeDirective()
    {
        // MinValue and MaxValue leave the window unbounded until callers narrow it;
        // TimeStepInterval starts at 1 and ExposureInYears at 0.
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
        return "TIME-HISTORY-YIELD-TIME";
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
            selection = string.Empty;
        }
        return $"{base.ToString()} {selection} ";
    }
}
#endregion
