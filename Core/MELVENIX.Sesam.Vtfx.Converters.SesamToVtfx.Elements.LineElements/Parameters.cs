/*
 * Groups string constants whose text matches each constant's own identifier exactly, so a value
 * can be compared with the name directly. Renaming an identifier leaves its string unchanged,
 * while editing a string breaks that match for any code that compares them.
 */
namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

public class Parameters
{
    public const string OffsetY = "OffsetY";
    public const string OffsetZ = "OffsetZ";
    public const string Height = "Height";
    public const string WidthTop = "WidthTop";
    public const string WidthBottom = "WidthBottom";
    public const string Width = "Width";
    public const string ThicknessWeb = "ThicknessWeb";
    /// <summary>
    /// Differs from ThicknessWeb only by the trailing s, so the two constants are separate values.
    /// </summary>
    public const string ThicknessWebs = "ThicknessWebs";
    public const string ThicknessTop = "ThicknessTop";
    public const string ThicknessBottom = "ThicknessBottom";
    public const string Orientation = "Orientation";
    public const string ThicknessFlange = "ThicknessFlange";
    public const string OuterDiameter = "OuterDiameter";
    public const string Thickness = "Thickness";
    /// <summary>
    /// The Pos suffix keeps these two constants distinct from WidthTop and WidthBottom.
    /// </summary>
    public const string WidthTopPos = "WidthTopPos";
    public const string WidthBottomPos = "WidthBottomPos";
}
