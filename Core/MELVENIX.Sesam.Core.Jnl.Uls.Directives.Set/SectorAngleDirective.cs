using System.Globalization;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;

#region Sector angle directive

/// <summary>
/// A Set Sector angle directive.
/// </summary>
public class SectorAngleDirective : ExecutionDirective<ISettable>, ISettable
{
    /// <summary>
    /// Angle in degrees, stored as given with no range check.
    /// </summary>
    public double AngleDegrees { get; set; }

    /// <remarks>
    /// Gets the moniker of the directive.
    /// </remarks>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        return "ELEMENT-SCREENING-SECTOR-ANGLE";
    }

    /// <remarks>
    /// Returns a readable string that represents this instance.
    /// </remarks>
    /// <returns>A readable string that represents this instance.</returns>
    public override string ToString()
    {
        // The angle is formatted with the invariant culture so the decimal separator is always a point.
        return $"{base.ToString()} {AngleDegrees.ToString(CultureInfo.InvariantCulture)}";
    }
}
#endregion
