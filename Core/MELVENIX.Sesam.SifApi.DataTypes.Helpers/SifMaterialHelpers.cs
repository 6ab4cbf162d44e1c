namespace MELVENIX.Sesam.SifApi.DataTypes.Helpers
{
    /// <summary>
    /// Angles and transformations that bring anisotropic material data (given in material axes)
    /// to element axes. Matrices are column-major, as in MatVecOps.
    /// </summary>
    public class SifMaterialHelpers
    {
        /// <summary>
        /// Angle (radians) of a direction, given in element axes, in the element's x-y plane,
        /// measured from the x axis.
        /// </summary>
        public double ComputeGamma(double[] direction)
        {
            return Math.Atan2(direction[1], direction[0]);
        }

        /// <summary>
        /// 3x3 transformation of the plane (sx, sy, sxy) components from element axes to axes
        /// turned by angle about z; used as A in transpose(A) * D * A.
        /// </summary>
        public double[] ComputeNormalStressTransformation(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new[]
            {
                c * c, s * s, -2.0 * c * s,
                s * s, c * c, 2.0 * c * s,
                c * s, -c * s, c * c - s * s
            };
        }

        /// <summary>
        /// 5x5 block-diagonal transformation of stresses (sx, sy, sxy, sxz, syz) from axes turned by
        /// angle back to element axes: the transpose of ComputeNormalStressTransformation, then the
        /// rotation of the two transverse shear components; used as T in T * D * transpose(T).
        /// </summary>
        public double[] ComputeTheBlockDiagonalStressTransformation(double angle)
        {
            const int n = 5;
            var result = new double[n * n];
            var plane = ComputeNormalStressTransformation(angle);
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 3; i++)
                    result[i * n + j] = plane[j * 3 + i];
            double c = Math.Cos(angle), s = Math.Sin(angle);
            result[3 * n + 3] = c;
            result[3 * n + 4] = s;
            result[4 * n + 3] = -s;
            result[4 * n + 4] = c;
            return result;
        }
    }
}
