#region Using directives

using System;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

#endregion

namespace MELVENIX.Sesam.Results.Floating.Helpers;

/// <summary>
/// Helper class to convert between user-defined names and internal enum values for checkpoint sides.
/// </summary>
public static class CheckpointSideHelper
{
    private const string BothSides = "Both sides";
    private const string NegativeZSide = "-z-side";
    private const string MiddlePlane = "Middle plane";
    private const string PositiveZSide = "+z-side";

    /// <summary>
    /// Any side value outside the four listed ones (and the names their callers give them: the
    /// accumulation's Top, Upper and Bottom, the report's Both, UpperSide and LowerSide, the
    /// viewer export's Positive and Negative) maps to an empty string, which
    /// GetFatigueCheckPointSideFromName rejects.
    /// </summary>
    public static string GetFatigueCheckPointSideName(SesamFatigueCheckPointSide side) => side switch
    {
        SesamFatigueCheckPointSide.BothSides or SesamFatigueCheckPointSide.Both => BothSides,
        SesamFatigueCheckPointSide.NegativeZSide or SesamFatigueCheckPointSide.Bottom or SesamFatigueCheckPointSide.LowerSide or SesamFatigueCheckPointSide.Negative => NegativeZSide,
        SesamFatigueCheckPointSide.MiddlePlane => MiddlePlane,
        SesamFatigueCheckPointSide.PositiveZSide or SesamFatigueCheckPointSide.Top or SesamFatigueCheckPointSide.Upper or SesamFatigueCheckPointSide.UpperSide or SesamFatigueCheckPointSide.Positive => PositiveZSide,
        _ => ""
    };

    /// <summary>
    /// Matching is exact and case sensitive, so a name must equal one of the constants above
    /// character for character, or an ArgumentException is thrown.
    /// </summary>
    public static SesamFatigueCheckPointSide GetFatigueCheckPointSideFromName(string sideViewName) => sideViewName switch
    {
        BothSides => SesamFatigueCheckPointSide.BothSides,
        NegativeZSide => SesamFatigueCheckPointSide.NegativeZSide,
        MiddlePlane => SesamFatigueCheckPointSide.MiddlePlane,
        PositiveZSide => SesamFatigueCheckPointSide.PositiveZSide,
        _ => throw new ArgumentException("Invalid side view name: " + sideViewName)
    };
}
