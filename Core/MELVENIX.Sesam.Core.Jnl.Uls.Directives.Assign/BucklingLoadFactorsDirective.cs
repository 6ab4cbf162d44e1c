using MELVENIX.Sesam.Core.Directives;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;

#region Buckling load factors Dir

/// <summary>
/// An Assign Buckling Load Factors Directive
/// </summary>
public class BucklingLoadFactorsDirective : ExecutionDirective<IAssignable>, IAssignable
{
    /// <summary>
    /// Factors
    /// </summary>
    public double G { get; set; } // Dead Load

    /// <summary>
    /// Q, E, D and P follow G in that fixed order in the printed text.
    /// </summary>
    public double Q { get; set; } // Live Load

    public double E { get; set; } // Environmental

    public double D { get; set; } // Deformation

    public double P { get; set; } // Accidental

    /// <summary>
    /// Gets the moniker of the directive.
    /// </summary>
    /// <returns>The moniker.</returns>
    public override string GetMoniker()
    {
        return "BUCKLING-LOAD-FACTORS";
    }

    /// <summary>
    /// Returns a readable string that represents this instance.
    /// </summary>
    /// <returns>The readable string.</returns>
    public override string ToString()
    {
        // Invariant culture gives a dot decimal separator, e.g. 1.3 prints "1.3" on any locale.
        string g = G.ToString(CultureInfo.InvariantCulture);
        string q = Q.ToString(CultureInfo.InvariantCulture);
        string e = E.ToString(CultureInfo.InvariantCulture);
        string d = D.ToString(CultureInfo.InvariantCulture);
        string p = P.ToString(CultureInfo.InvariantCulture);
        // All five factors are always printed, unset ones as 0.
        return $"{base.ToString()} {g} {q} {e} {d} {p}";
    }
}
#endregion
