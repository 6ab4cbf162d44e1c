using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Computes geometric properties of capacity models that are
/// not directly given as model values but derived from FE mesh data.
/// </summary>
public class UlsSgcmGeometry
{
    /// <summary>
    /// Returns the design stiffener length (m) derived from FE mesh node distances.
    /// </summary>
    public static double GetConnectionLength(IUlsThisModel model, int connectionKey)
        => model.ConnectionNodeDistances[connectionKey].Last().DistanceToTheStartOfTheAxis;

    /// <summary>
    /// Logs a warning when the two plate lengths in <paramref name="stiffenerAndPlates"/> differ by
    /// more than <paramref name="tolerance"/> (meters), or when their average deviates from
    /// <paramref name="designStiffenerLength"/> by more than the same tolerance.
    /// In either case the design stiffener length from FE mesh node distances is the driver.
    /// </summary>
    public static void WarnIfPlateLengthsDiffer(StiffenerAndPlates stiffenerAndPlates, double designStiffenerLength, int connectionKey, double tolerance = 1.0e-3)
    {
        // Only the first and last plates are compared; with a single plate both reads hit the same
        // plate and the length difference is zero. An empty plate list throws here.
        var lenFirst = stiffenerAndPlates.Plates.First().Geometry.Length;
        var lenLast  = stiffenerAndPlates.Plates.Last().Geometry.Length;
        var nameFirst = stiffenerAndPlates.Plates.First().Name;
        var nameLast  = stiffenerAndPlates.Plates.Last().Name;

        if (Math.Abs(lenFirst - lenLast) > tolerance)
        {
            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "WARNING (Connection {0}): Capacity model plate lengths differ beyond {1:G4} m. {2}.Length = {3:F6} m, {4}.Length = {5:F6} m, |diff| = {6:E3} m. The design stiffener length {7:F6} m (from FE mesh node distances) is used.",
                connectionKey, tolerance, nameFirst, lenFirst, nameLast, lenLast, Math.Abs(lenFirst - lenLast), designStiffenerLength), false);
        }

        // Example: plates of 3.000 m and 3.004 m give an average of 3.002 m, which passes against
        // a design length of 3.0015 m at the default 1 mm tolerance.
        var avgPlateLen = 0.5 * (lenFirst + lenLast);
        // This check runs even when the first warning fired, so one connection can log both
        // warnings.
        if (Math.Abs(avgPlateLen - designStiffenerLength) > tolerance)
        {
            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "WARNING (Connection {0}): Average capacity model plate length differs from design stiffener length beyond {1:G4} m. Avg plate length = {2:F6} m, design stiffener length (FE) = {3:F6} m, |diff| = {4:E3} m. The design stiffener length from FE mesh node distances is used.",
                connectionKey, tolerance, avgPlateLen, designStiffenerLength, Math.Abs(avgPlateLen - designStiffenerLength)), false);
        }
    }

    /// <summary>
    /// Returns the total width of the capacity model, computed as the sum of
    /// the widths of all its plates.
    /// </summary>
    public static double GetPanelWidth(EntSGCMn cm)
    {
        // An empty plate list gives a width of zero rather than an error.
        var panelWidth = 0.0;
        foreach (var plate in cm.Plates)
        {
            // Widths are summed as given, so overlapping or duplicated plates are counted twice.
            panelWidth += plate.Geometry.Width;
        }
        return panelWidth;
    }
}
