using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Stateless projection utilities that map a 3D global direction vector onto the local shell
/// element tangent plane using a model transformation matrix.
/// </summary>
public static class ReferenceVectorProjector
{
    /// <summary>
    /// Projects a global 3D direction onto the local shell element tangent plane (local z = 0)
    /// and normalises the resulting vector to unit length.
    /// </summary>
    /// <param name="globalDirection">Unit vector in global model coordinates.</param>
    /// <param name="rdpointsTransformationMatrix">9-entry row-major rotation matrix from global to local coordinates.</param>
    /// <returns>Unit vector { u, v, 0 } lying in the local element tangent plane.</returns>
    /// <exception cref="System.ArgumentException">Thrown when the projected vector has zero length, meaning the reference direction is normal to the element plane.</exception>
    public static double[] ProjectToElementPlane(double[] globalDirection, double[] rdpointsTransformationMatrix)
    {
        // Only the local u and v components are kept; dropping local z is what projects the
        // direction onto the tangent plane.
        var local = PointAlgorithms.TransformPoint(globalDirection, rdpointsTransformationMatrix);
        var u = local[0];
        var v = local[1];
        var length = Math.Sqrt(u * u + v * v);

        // A direction along the element normal projects to nearly zero length, and dividing by it
        // would give NaN or infinite components, so it is rejected here.
        if (length < 1e-12)
            throw new ArgumentException(
                "ReferenceVectorProjector.ProjectToElementPlane -- the reference vector is normal to the element plane and cannot be projected.",
                nameof(globalDirection));

        // For example, local (3, 4, 7) gives length 5 and the result {0.6, 0.8, 0}.
        return new[] { u / length, v / length, 0.0 };
    }

    /// <summary>
    /// Identical to <see cref="ProjectToElementPlane"/> but returns false instead of throwing
    /// when the projected length is below the specified tolerance.
    /// </summary>
    public static bool TryProjectToElementPlane(
        double[] globalDirection, double[] rdpointsTransformationMatrix,
        out double[] projected, double projectionLengthTolerance = 1e-12)
    {
        var local = PointAlgorithms.TransformPoint(globalDirection, rdpointsTransformationMatrix);
        var u = local[0];
        var v = local[1];
        var length = Math.Sqrt(u * u + v * v);

        // The default tolerance matches the fixed threshold in ProjectToElementPlane; with a
        // larger tolerance, near-normal directions are rejected earlier.
        if (length < projectionLengthTolerance)
        {
            // On failure the out value is null, so callers must check the return value before
            // using it.
            projected = null;
            return false;
        }

        projected = new[] { u / length, v / length, 0.0 };
        return true;
    }

    /// <summary>
    /// Selects the model global axis with the smallest absolute local z-component
    /// (the axis lying closest to the element surface) and returns it
    /// as a unit vector projected onto the local element tangent plane.
    /// On ties X is preferred over Y, and Y over Z.
    /// </summary>
    /// <param name="rdpointsTransformationMatrix">9-entry row-major rotation matrix from global to local coordinates.</param>
    /// <returns>Unit vector { u, v, 0 } for the selected axis in the local tangent plane.</returns>
    public static double[] SelectAndProjectBestGlobalAxis(double[] rdpointsTransformationMatrix)
    {
        var axisUnitVector = SelectBestGlobalAxis(rdpointsTransformationMatrix);
        // The chosen axis has the smallest local normal component, so its projection is the
        // longest and is least likely to hit the zero-length exception.
        return ProjectToElementPlane(axisUnitVector, rdpointsTransformationMatrix);
    }

    /// <summary>
    /// Selects and projects the best global axis, returning both the projected unit vector and
    /// the chosen axis name (one of "X", "Y", or "Z").
    /// </summary>
    /// <param name="rdpointsTransformationMatrix">9-entry row-major rotation matrix from global to local coordinates.</param>
    /// <returns>Tuple of (projectedDirection as double[3], axisName as string).</returns>
    public static (double[] ProjectedDirection, string AxisName) SelectAndProjectBestGlobalAxisWithName(double[] rdpointsTransformationMatrix)
    {
        var axisUnitVector = SelectBestGlobalAxis(rdpointsTransformationMatrix);
        // The name is taken from the unit vector rather than from the matrix, so it always agrees
        // with the axis that is projected.
        var axisName = SelectBestGlobalAxisName(axisUnitVector);
        var projected = ProjectToElementPlane(axisUnitVector, rdpointsTransformationMatrix);
        return (projected, axisName);
    }

    // Returns a unit vector for the global axis with the smallest absolute local z-component.
    // Indices 6-8 of the row-major matrix form the third row, giving the local z-component
    // of the global X, Y and Z directions.
    internal static double[] SelectBestGlobalAxis(double[] rdpointsTransformationMatrix)
    {
        // This reads matrix entries 6 to 8, so the matrix must hold at least 9 entries.
        var xLocalZ = Math.Abs(rdpointsTransformationMatrix[6]);
        var yLocalZ = Math.Abs(rdpointsTransformationMatrix[7]);
        var zLocalZ = Math.Abs(rdpointsTransformationMatrix[8]);

        // Using <= means X wins a tie with Y or Z, and Y wins a tie with Z, which keeps the choice
        // deterministic.
        if (xLocalZ <= yLocalZ && xLocalZ <= zLocalZ)
            return new[] { 1.0, 0.0, 0.0 };

        if (yLocalZ <= zLocalZ)
            return new[] { 0.0, 1.0, 0.0 };

        return new[] { 0.0, 0.0, 1.0 };
    }

    // Returns "X", "Y", or "Z" based on the axis unit vector.
    internal static string SelectBestGlobalAxisName(double[] axisUnitVector)
    {
        // The axis vectors hold exact 0 and 1 values, so 0.5 cleanly separates the set component
        // from the others.
        if (axisUnitVector[0] > 0.5) return "X";
        if (axisUnitVector[1] > 0.5) return "Y";
        return "Z";
    }
}
