/*
 * Chooses the damage column header, labelling element screening reports as an indicator.
 */
namespace MELVENIX.Sesam.Results.Floating.Core;

public static class DamageColumnName
{
    public static string BasedOnType(FloatingFlsReportType? floatingFlsReportType)
    {
        // A null report type, like any other type, gets the plain label.
        return floatingFlsReportType == FloatingFlsReportType.ElementScreening ? "Damage Indicator" : "Damage";
    }
}
