using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Transforms weld normal lines into the element tangent plane and picks the governing principal
/// stress axis.
/// </summary>
public interface IWeldNormalLineComputer
{
    /// <summary>
    ///     Compute t vector: The eye line direction. It is the normal line to the weld line.
    ///     Unit vector.
    /// </summary>
    double[] TransformToTangentPlane(double[] weldNormalLineDirection,
        double[] rdpointsTransformationMatrix);

    /// <summary>
    ///     Compute t vector: The eye line direction. It is the normal line to the weld line.
    ///     Unit vector.
    /// </summary>
    void TransformToTangentPlane(double[] weldNormalLineDirection,
        double[] rdpointsTransformationMatrix, double[] result);

    /// <summary>
    /// Uses the given sector method and angle to choose among the principal stress directions;
    /// returns the index of that axis.
    /// </summary>
    int FindMaximalPrincipalStressAxis(SesamFatigueSectorMethod method, double angle,
        double[] transformedWeldNormalLineDirection,
        double[] principalStressDirections, int numberOfPrincipalStressDirections,
        double[] principalStresses);
}
