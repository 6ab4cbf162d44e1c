/*
 * Run directive holding a run name, description, HasSelCon flag and load case choice; with no
 * overrides, its moniker and text come from the base class.
 */
using MELVENIX.Sesam.Core.Directives;
using static MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.BucklingCheckOptions;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;

#region Yield Check
/// <summary>
/// A Yield Check run directive
/// </summary>
public class  YieldCheck : ExecutionDirective<IRunnable>, IRunnable
{
    public string RunName { get; set; }
    public string RunDescription { get; set; }
    public bool HasSelCon { get; set; }
    public RunLoadCaseSelection LoadCaseSelection { get; set; }

}
#endregion
