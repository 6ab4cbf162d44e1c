using MELVENIX.Sesam.Core.Directives;
using System.Globalization;


namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;

#region Csv Separator directive

/// <summary>
/// A Set Csv Separator directive.
/// </summary>
public class CsvSeparatorDirective : ExecutionDirective<ISettable>, ISettable
{
    /// <summary>
    /// Single character written back as-is; a default char value would print as a NUL character.
    /// </summary>
    public char Separator { get; set; }

    /// <remarks>
    /// Gets the moniker of the directive.
    /// </remarks>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        return "CSV-SEPARATOR";
    }

    /// <remarks>
    /// Returns a readable string that represents this instance.
    /// </remarks>
    /// <returns>A readable string that represents this instance.</returns>
    public override string ToString()
    {
        // Invariant culture keeps the printed separator independent of the machine locale.
        return base.ToString() + " " + Separator.ToString(CultureInfo.InvariantCulture);
    }
}
#endregion
