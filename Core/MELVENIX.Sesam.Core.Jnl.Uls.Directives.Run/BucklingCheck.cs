/*
 * Declares the column or plate type, the regular or simplified option and the all-or-current load
 * case choice, plus a Run directive holding them with a run name, description and HasSelCon flag.
 * ToString appends only the option and type keywords after the base text; a new instance prints
 * REGULAR COLUMN.
 */
using MELVENIX.Sesam.Core.Directives;
using static MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.BucklingCheckOptions;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;

#region Buckling check

#region Enums

/// <summary>
/// Option types for buckling check
/// </summary>
public enum BucklingType
{
    /// <summary>
    /// Columns
    /// </summary>
    Column,

    /// <summary>
    /// Plates
    /// </summary>
    Plate
}

/// <summary>
/// Options for buckling check
/// </summary>
public enum BucklingCheckOptions
{
    Regular,
    Simplified
}

public enum RunLoadCaseSelection
{
    All,
    Current
}
#endregion

/// <summary>
/// A Run Buckling Check directive.
/// </summary>
public class BucklingCheck : ExecutionDirective<IRunnable>, IRunnable
{
    public string RunName { get; set; }
    public string RunDescription { get; set; }
    public BucklingCheckOptions Option { get; set; }
    public BucklingType Type { get; set; }
    public bool HasSelCon { get; set; }
    public RunLoadCaseSelection LoadCaseSelection { get; set; }

    public override string ToString()
    {
        string option;
        // Any value other than Simplified, including one cast outside the enum, writes REGULAR;
        // the type test below does the same with COLUMN.
        if(this.Option == Simplified)
        {
            option = "SIMPLIFIED";
        }
        else
        {
            option = "REGULAR";
        }

        string type;
        if(this.Type == BucklingType.Plate)
        {
            type = "PLATE";
        }
        else
        {
            type = "COLUMN";
        }
        return $"{base.ToString()} {option} {type}";
    }
}
#endregion
