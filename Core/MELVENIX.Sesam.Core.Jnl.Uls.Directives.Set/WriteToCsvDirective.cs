using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;

#region Write to Csv directive

/// <summary>
/// A Set Write to Csv directive.
/// </summary>
public class WriteToCsvDirective : ExecutionDirective<ISettable>, ISettable
{
    /// <summary>
    /// Free-text option printed verbatim; no allowed values are enforced here.
    /// </summary>
    public string Option { get; set; }

    /// <remarks>
    /// Gets the moniker of the directive.
    /// </remarks>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        return "WRITE-TO-CSV";
    }

    /// <remarks>
    /// Returns a readable string that represents this instance.
    /// </remarks>
    /// <returns>A readable string that represents this instance.</returns>
    public override string ToString()
    {
        // A null Option prints as an empty word after the trailing space.
        return base.ToString() + " " + Option;
    }
}
#endregion
