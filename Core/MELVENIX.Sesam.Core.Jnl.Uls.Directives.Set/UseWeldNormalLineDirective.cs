using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;

#region Use weld normal line directive

/// <summary>
/// A Set Use Weld Normal Line directive.
/// </summary>
public class UseWeldNormalLineDirective : ExecutionDirective<ISettable>, ISettable
{
    /// <summary>
    /// Printed as ON or OFF; false, the default, prints OFF.
    /// </summary>
    public bool Use { get; set; }

    /// <remarks>
    /// Gets the moniker of the directive.
    /// </remarks>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        return "ELEMENT-SCREENING-USE-WELD-NORMAL-LINE";
    }

    /// <remarks>
    /// Returns a readable string that represents this instance.
    /// </remarks>
    /// <returns>A readable string that represents this instance.</returns>
    public override string ToString()
    {
        // The journal keywords are ON and OFF, not the C# true and false.
        return base.ToString() + " " + (Use ? "ON" : "OFF");
    }
}
#endregion
