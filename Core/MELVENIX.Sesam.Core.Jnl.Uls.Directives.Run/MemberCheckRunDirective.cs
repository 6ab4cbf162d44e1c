using MELVENIX.Sesam.Core.Directives;
using static MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run.BucklingCheckOptions;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;

#region Ale member check

/// <summary>
/// A Run Member check.
/// </summary>
public class MemberCheckRunDirective : ExecutionDirective<IRunnable>, IRunnable
{
    /// <summary>
    /// Adds only a moniker; run name, description and SIN file path are not printed.
    /// </summary>
    public string RunName { get; set; }

    public string RunDescription { get; set; }

    public string SinFilePath { get; set; }
    /// <summary>
    /// Gets the moniker of the directive.
    /// </summary>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        return "MEMBER-CHECK";
    }
}
#endregion
