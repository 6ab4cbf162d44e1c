/*
 * Carries two damage values, one labelled upper and one lower.
 */
namespace MELVENIX.Sesam.Results.Floating.Core;

public class ElementDamage : ISesamDamageData
{
    public double DamageUpper { get; init; }

    public double DamageLower { get; init; }
}
