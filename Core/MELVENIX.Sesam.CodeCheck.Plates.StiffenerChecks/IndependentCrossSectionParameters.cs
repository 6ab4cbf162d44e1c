/*
 * Holds fourteen numeric measures and two enum values describing one stiffener cross-section, and
 * reports which of the numbers are unusable. The constructor sets every value. Afterwards, the web
 * and flange dimensions, outstand, shear area and both section types can be reassigned, while
 * AreaCombinedCrossSection, InertiaMomentY, Ipo, Isp, It and Hs cannot. CheckParameters is the
 * only logic: it tests each double property and returns the names of those that are NaN or
 * infinite, so a caller can require an empty list before using the values.
 */
using MELVENIX.Sesam.Sif.Json;

#nullable enable

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

/// <summary>
/// As a struct it is copied on assignment and when passed by value, so setting a property on a copy
/// leaves the caller's instance unchanged. When iOrHSectionType is omitted it defaults to
/// NotAnIorHSection.
/// </summary>
public struct IndependentCrossSectionParameters(
        double areaWeb,
        double areaFlange,
        double areaCombinedCrossSection,
        double inertiaMomentY,
        double ipo,
        double isp,
        double it,
        double hs,
        double flangeWidth,
        double webHeight,
        double flangeThickness,
        double webThickness,
        EntSectionTypes crossSectionType,
        double flangeOutstand,
        double shearAreaZ,
        CrossSection.CommonSectionMethods.IorHSectionType iOrHSectionType = CrossSection.CommonSectionMethods.IorHSectionType.NotAnIorHSection)
{
    /// <summary>
    /// The readonly getter lets this property be read through a readonly instance without the
    /// compiler making a defensive copy; the same holds for every property with a readonly get.
    /// </summary>
    public double AreaWeb { readonly get; set; } = areaWeb;

    public double AreaFlange { readonly get; set; } = areaFlange;

    public readonly double AreaCombinedCrossSection { get; } = areaCombinedCrossSection;

    public readonly double InertiaMomentY { get; } = inertiaMomentY;

    public readonly double Ipo { get; } = ipo;

    public readonly double Isp { get; } = isp;

    public readonly double It { get; } = it;

    public readonly double Hs { get; } = hs;

    public double WebHeight { readonly get; set; } = webHeight;
    public double FlangeThickness { readonly get; set; } = flangeThickness;
    public double WebThickness { readonly get; set; } = webThickness;
    public double FlangeWidth { readonly get; set; } = flangeWidth;

    public EntSectionTypes CrossSectionType { readonly get; set; } = crossSectionType;

    public CrossSection.CommonSectionMethods.IorHSectionType IorHSectionType { readonly get; set; } = iOrHSectionType;

    public double FlangeOutstand { readonly get; set; } = flangeOutstand;

    public double ShearAreaZ { readonly get; set; } = shearAreaZ;

    /// <summary>
    /// Names come back in the fixed order of the checks below. Zero and negative values pass, and
    /// CrossSectionType and IorHSectionType are not checked. Example: AreaWeb = NaN and Hs =
    /// +Infinity give ["AreaWeb", "Hs"].
    /// </summary>
    public List<string> CheckParameters()
    {
        System.IFormatProvider CULT = System.Globalization.CultureInfo.InvariantCulture;
        List<string> invalid = [];

        if (double.IsNaN(AreaWeb) || !double.IsFinite(AreaWeb))
        {
            invalid.Add(nameof(AreaWeb).ToString(CULT));
        }

        if (double.IsNaN(AreaFlange) || !double.IsFinite(AreaFlange))
        {
            invalid.Add(nameof(AreaFlange).ToString(CULT));
        }

        if (double.IsNaN(AreaCombinedCrossSection) || !double.IsFinite(AreaCombinedCrossSection))
        {
            invalid.Add(nameof(AreaCombinedCrossSection).ToString(CULT));
        }

        if (double.IsNaN(InertiaMomentY) || !double.IsFinite(InertiaMomentY))
        {
            invalid.Add(nameof(InertiaMomentY).ToString(CULT));
        }

        if (double.IsNaN(Ipo) || !double.IsFinite(Ipo))
        {
            invalid.Add(nameof(Ipo).ToString(CULT));
        }

        if (double.IsNaN(Isp) || !double.IsFinite(Isp))
        {
            invalid.Add(nameof(Isp).ToString(CULT));
        }

        if (double.IsNaN(It) || !double.IsFinite(It))
        {
            invalid.Add(nameof(It).ToString(CULT));
        }

        if (double.IsNaN(Hs) || !double.IsFinite(Hs))
        {
            invalid.Add(nameof(Hs).ToString(CULT));
        }

        if (double.IsNaN(WebHeight) || !double.IsFinite(WebHeight))
        {
            invalid.Add(nameof(WebHeight).ToString(CULT));
        }

        if (double.IsNaN(FlangeThickness) || !double.IsFinite(FlangeThickness))
        {
            invalid.Add(nameof(FlangeThickness).ToString(CULT));
        }

        if (double.IsNaN(WebThickness) || !double.IsFinite(WebThickness))
        {
            invalid.Add(nameof(WebThickness).ToString(CULT));
        }

        if (double.IsNaN(FlangeWidth) || !double.IsFinite(FlangeWidth))
        {
            invalid.Add(nameof(FlangeWidth).ToString(CULT));
        }

        if (double.IsNaN(FlangeOutstand) || !double.IsFinite(FlangeOutstand))
        {
            invalid.Add(nameof(FlangeOutstand).ToString(CULT));
        }

        if (double.IsNaN(ShearAreaZ) || !double.IsFinite(ShearAreaZ))
        {
            invalid.Add(nameof(ShearAreaZ).ToString(CULT));
        }

        // An empty list means all fourteen double properties are finite.
        return invalid;
    }
}
