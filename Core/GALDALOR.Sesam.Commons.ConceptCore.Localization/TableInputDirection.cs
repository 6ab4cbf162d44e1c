namespace GALDALOR.Sesam.Commons.ConceptCore.Localization;

/// <summary>
/// Enumeration of possible input directions in a 2-axis table.
/// </summary>
public enum TableInputDirection
{
    /// <summary>
    /// Horizontal is the default value, since it comes first.
    /// </summary>
    Horizontal,
    Vertical,
    None
}
