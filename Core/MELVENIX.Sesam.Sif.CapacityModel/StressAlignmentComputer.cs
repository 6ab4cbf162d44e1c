namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Aligns a plane stress state (σxx, σyy, τxy, ...) with a direction in the plane: the weld
    /// normal line of a result point, or the critical plane of a hot spot.
    /// </summary>
    public static class StressAlignmentComputer
    {
        /// <summary>
        /// The 2x2 rotation (row-major: c, s, -s, c) whose first row is the in-plane direction at
        /// angle <paramref name="theta"/> (radians) from the x axis.
        /// </summary>
        public static double[] ComputeTransformationMatrix(double theta)
        {
            double c = Math.Cos(theta), s = Math.Sin(theta);
            return [c, s, -s, c];
        }

        /// <summary>
        /// The in-plane stress (first three components) in the axes of a row-major 2x2 rotation:
        /// σ' = R σ Rᵀ, returned as (σ'xx, σ'yy, τ'xy).
        /// </summary>
        public static double[] ComputeStressState2D(double[] transformationMatrix, double[] stress)
        {
            double a = transformationMatrix[0], b = transformationMatrix[1];
            double c = transformationMatrix[2], d = transformationMatrix[3];
            double sxx = stress[0], syy = stress[1], sxy = stress[2];
            return
            [
                a * a * sxx + b * b * syy + 2.0 * a * b * sxy,
                c * c * sxx + d * d * syy + 2.0 * c * d * sxy,
                a * c * sxx + b * d * syy + (a * d + b * c) * sxy
            ];
        }

        /// <summary>
        /// The stress across the weld normal line (its first two components give the in-plane
        /// direction): the normal stress along the line, the stress along the weld and the shear
        /// between them.
        /// </summary>
        public static double[] StressState2D(double[] weldNormalLine, double[] stress)
        {
            double nx = weldNormalLine[0], ny = weldNormalLine[1];
            double length = Math.Sqrt(nx * nx + ny * ny);
            if (length <= 0.0)
                throw new ArgumentException("The weld normal line has no in-plane direction.", nameof(weldNormalLine));
            nx /= length;
            ny /= length;
            return ComputeStressState2D([nx, ny, -ny, nx], stress);
        }
    }
}
