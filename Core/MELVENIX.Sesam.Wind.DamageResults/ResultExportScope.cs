/*
 * Chooses whether fatigue export keeps every load case result or only accumulated totals.
 */
namespace MELVENIX.Sesam.Wind.DamageResults
{
    public enum ResultExportScope
    {
        AllResults,
        AccumulatedOnly
    }
}
