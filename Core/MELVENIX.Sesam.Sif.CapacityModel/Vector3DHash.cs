using System;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
/// <summary>
/// Packs a direction into one double so that v and -v give the same value, for grouping parallel
/// normals.
/// </summary>
public class Vector3DHash
{
    // Configuration constants
    private const double Tolerance = 1e-10;
    private const int DefaultPrecision = 6;
    /// <summary>
    /// Each angle is quantised to 1e7 steps, and the packed code xi * 1e7 + yi stays below about
    /// 1e14, which a double holds exactly.
    /// </summary>
    private const long DiscretizationLevels = 10000000; // 1e7

    /// <summary>
    /// Converts a 3D normal vector to a unique double value that preserves real symmetry
    /// </summary>
    /// <param name="vector">Input 3D vector</param>
    /// <returns>Unique double representing the vector</returns>
    public static double ToUniqueValue(double[] vector)
    {
        // Null input or a length other than 3 throws ArgumentException.
        if (vector == null || vector.Length != 3)
            throw new ArgumentException("Input must be a 3D vector (array of length 3)", nameof(vector));

        // Normalize vector before any calculations
        var normalized = NormalizeVector(vector);
            
        // Map the lower hemisphere onto the upper hemisphere
        if(normalized[2] < 0 || (normalized[2] == 0 && (normalized[1] < 0 || (normalized[1] == 0 && normalized[0] < 0))))
        {
            // Flipping a vector with z < 0 makes v and -v encode alike. Vectors with z = 0 are
            // flipped by the sign of y, then x, so (1,0,0) and (-1,0,0) encode alike.
            normalized[0] = -normalized[0];
            normalized[1] = -normalized[1];
            normalized[2] = -normalized[2];
        }

        // Calculate spherical angles with special case handling
        var (phi, theta) = CartesianToSpherical(normalized);

        // Encode sperical coordinates
        return EncodeSphericalCoordinates(phi, theta);
    }

    /// <summary>
    /// Recovers the original normalized vector from its encoded value
    /// </summary>
    /// <param name="value">Encoded vector value</param>
    /// <returns>Normalized 3D vector</returns>
    public static double[] FromUniqueValue(double value)
    {
        // Decode spherical coordinates
        var (phi, theta) = DecodeToSphericalCoordinates(value);

        // Convert to Cartesian
        var cartesian = SphericalToCartesian(phi, theta);

        return cartesian;
    }

    /// <summary>
    /// Compares packed codes rather than angles. The result is 1 only for equal codes and drops to
    /// 0 once the codes differ by 1 or more, so it is not a geometric angle measure.
    /// </summary>
    public static double ComputeSimilarity(double[] vector1, double[] vector2)
    {
        var unique1 = ToUniqueValue(vector1);
        var unique2 = ToUniqueValue(vector2);
        return 1.0 - Math.Min(Math.Abs(unique1 - unique2), 1.0);
    }

    #region Core Algorithm Methods

    private static double[] NormalizeVector(double[] vector)
    {
        double norm = Math.Sqrt(
            vector[0] * vector[0] +
            vector[1] * vector[1] +
            vector[2] * vector[2]);

        // A near-zero vector is treated as +Z instead of dividing by almost zero.
        if (norm < Tolerance)
            return new[] { 0.0, 0.0, 1.0 };

        return new[]
        {
            vector[0] / norm,
            vector[1] / norm,
            vector[2] / norm
        };
    }

    private static (double phi, double theta) CartesianToSpherical(double[] normalizedVector)
    {
        double x = normalizedVector[0];
        double y = normalizedVector[1];
        // z is clamped to [0, 1] because rounding can push it slightly past 1, which Acos rejects.
        // The hemisphere flip has already made z non-negative.
        double theta = Math.Acos(Math.Min(Math.Max(normalizedVector[2], 0), 1));
        double phi = Math.Atan2(y, x);
            
        // Normalize phi to [0, 2π]
        if (phi < 0) phi += 2 * Math.PI;

        return (phi, theta);
    }

    private static double[] SphericalToCartesian(double phi, double theta)
    {
        double sinTheta = Math.Sin(theta);
        return new[]
        {
            sinTheta * Math.Cos(phi),
            sinTheta * Math.Sin(phi),
            Math.Cos(theta)
        };
    }

    private static double EncodeSphericalCoordinates(double phi, double theta)
    {
        double normalizedPhi = phi / (2 * Math.PI);
        // theta ranges over [0, π/2] after the flip, so dividing by π/2 maps it to [0, 1].
        double normalizedTheta = theta / (Math.PI / 2);
        return PackCoordinates(normalizedPhi, normalizedTheta);
    }

    private static (double phi, double theta) DecodeToSphericalCoordinates(double value)
    {
        var (normalizedPhi, normalizedTheta) = UnpackCoordinates(value);
        
        return (
            normalizedPhi * 2 * Math.PI,
            normalizedTheta * (Math.PI/2)
        );
    }

    private static double PackCoordinates(double x, double y)
    {
        
        // Example: x = 0.5 gives round(0.5 * 9999999) = 5000000. Inputs outside [0, 1] are
        // clamped.
        long xi = (long)Math.Round(Math.Min(Math.Max(x, 0), 1) * (DiscretizationLevels - 1));
        long yi = (long)Math.Round(Math.Min(Math.Max(y, 0), 1) * (DiscretizationLevels - 1));
        return xi * DiscretizationLevels + yi;
    }

    private static (double normalizedPhi, double normalizedTheta) UnpackCoordinates(double code)
    {
        // Rounding recovers the exact integer code, which is stored exactly in the double.
        long intCode = (long)Math.Round(code);
        long yi = intCode % DiscretizationLevels;
        double normalizedPhi = (intCode / DiscretizationLevels) / (DiscretizationLevels - 1.0);
        double normalizedTheta = yi / (DiscretizationLevels - 1.0);

        return (normalizedPhi, normalizedTheta);
    }

    #endregion

    /// <summary>
    /// The text form is the packed code with `precision` decimals. Since the code is an integer,
    /// the decimals are always zero.
    /// </summary>
    public static string ToHashString(
        double[] vector,
        int precision = DefaultPrecision)
    {
        return ToUniqueValue(vector).ToString($"F{precision}");
    }
}
}
