/*
 * Define directive choosing between the ElementCentroid and ElementStressPoints options, written
 * as a keyword after the base text.
 */
using MELVENIX.Sesam.Core.Directives;
using static MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define.YieldElementResultPointsOptions;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

#region Enums

/// <summary>
/// Option for yield element result points 
/// </summary>
public enum YieldElementResultPointsOptions
{
    ElementCentroid,
    ElementStressPoints,
}

#endregion


/// <summary>
/// A Define Yield Element Result Points directive.
/// </summary>
public class YieldElementResultPointsDirective : ExecutionDirective<IDefinable>, IDefinable
{
    /// <summary>
    /// The property has the same name as its enum type, so the switch below reaches the enum
    /// members through the type name.
    /// </summary>
    public YieldElementResultPointsOptions YieldElementResultPointsOptions { get; set; }
    public override string GetMoniker()
    {
        return "YIELD-ELEMENT-RESULT-POINTS";
    }

    public override string ToString()
    {
        string option;
        switch(this.YieldElementResultPointsOptions)
        {
            case YieldElementResultPointsOptions.ElementCentroid:
                option = "ELEMENT-CENTROID";
                break;
            case YieldElementResultPointsOptions.ElementStressPoints:
                option = "ELEMENT-STRESS-POINTS";
                break;
            // A value cast outside the enum falls back to ELEMENT-CENTROID, which matches a new
            // instance because ElementCentroid is the first member.
            default:
                option = "ELEMENT-CENTROID";
                break;
        }
        return $"{base.ToString()} {option}";
    }
}
