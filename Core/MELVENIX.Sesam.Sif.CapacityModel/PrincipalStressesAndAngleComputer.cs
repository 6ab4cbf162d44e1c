using MELVENIX.Sesam.SifApi.CapacityModel;
using System;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Stateful principal stress and angle computer.
/// For each result point, computes principal stresses at the reference ply (no thickness correction)
/// and accumulates the Mohr's circle angle into a circular statistics histogram.
/// In the core there are no unit-conversion calls to DataConversion.TheRdConverter.
/// </summary>
public sealed class PrincipalStressesAndAngleComputer
{
    /// <summary>
    /// Conversion factors for the degree-valued Mohr angle and the radian arguments to Math.Cos and
    /// Math.Sin.
    /// </summary>
    private const double Rad2Deg = 180.0 / Math.PI;
    private const double Deg2Rad = Math.PI / 180.0;

    /// <summary>
    /// Owns all accumulated state, so Count and Clear simply delegate to this object.
    /// </summary>
    private readonly AngleAnalysis _angleAnalysis;

    // Pre-allocated work buffers to avoid per-call garbage.
    private readonly double[] _principalStressesWork = new double[3];

    /// <summary>
    /// Create a computer with the default bucket size.
    /// </summary>
    public PrincipalStressesAndAngleComputer()
    {
        _angleAnalysis = new AngleAnalysis();
    }

    /// <summary>
    /// Create a computer with a specific bucket size.
    /// </summary>
    /// <param name="bucketSizeDeg">Bucket size in degrees for the internal angle histogram.</param>
    public PrincipalStressesAndAngleComputer(double bucketSizeDeg)
    {
        _angleAnalysis = new AngleAnalysis(bucketSizeDeg);
    }


    /// <summary>
    /// Accumulate one result point's plane-stress data.
    /// Computes principal stresses from [σ_xx, σ_yy, τ_xy], computes the Mohr's circle angle,
    /// and feeds the unit direction vector into the internal AngleAnalysis histogram.
    /// </summary>
    /// <param name="stressState">
    /// Plane-stress state at the reference ply: [σ_xx, σ_yy, τ_xy].
    /// Must have at least 3 elements.
    /// </param>
    /// <param name="principalStresses">
    /// Output array for the principal stresses. Must have at least 2 elements.
    /// </param>
    public void Accumulate(double[] stressState, double[] principalStresses)
    {
        // Only the first three entries are read, so longer arrays are accepted and the extra
        // entries are ignored.
        if (stressState == null || stressState.Length < 3)
        {
            throw new ArgumentException(
                "PrincipalStressesAndAngleComputer.Accumulate -- stressState must have at least 3 elements [σ_xx, σ_yy, τ_xy].",
                nameof(stressState));
        }
        // A third principal value from the work buffer is never copied out, so two output slots
        // are enough.
        if (principalStresses == null || principalStresses.Length < 2)
        {
            throw new ArgumentException(
                "PrincipalStressesAndAngleComputer.Accumulate -- principalStresses must have at least 2 elements.",
                nameof(principalStresses));
        }

        // Compute principal stresses in the solver's own order (no algebraic reordering).
        PrincipalStressComputerAnalytic.ComputePrincipalStresses2D(
            stressState, _principalStressesWork, useAlgebraicOrder: false);

        // Copy the first two principal stresses to the output.
        principalStresses[0] = _principalStressesWork[0];
        // The next comparison reads the output array, so both copies must be made before the angle
        // is chosen.
        principalStresses[1] = _principalStressesWork[1];

        // Compute Mohr's circle angle: θ_p = 0.5 * atan2(2 * τ_xy, σ_xx - σ_yy) * Rad2Deg
        double sigmaXX = stressState[0];
        double sigmaYY = stressState[1];
        double tauXY = stressState[2];
        // The angle comes from the raw components rather than from the principal values, so it
        // describes the major axis whatever the magnitudes are.
        double angleDeg = ComputeMohrCircleAngleDeg(sigmaXX, sigmaYY, tauXY);

        // When |principal[1]| > |principal[0]| (i.e. the minor stress is larger in magnitude than
        // the major), the associated unit vector follows principal_array[1]. Shift the recorded
        // angle by ±90 degrees so the histogram direction is the direction of the principal stress
        // that is actually being reported.
        double recordedAngleDeg = angleDeg;
        // Example: σ_xx = 10, σ_yy = -50 and τ_xy = 0 give an angle of 0. The minor value of -50
        // dominates, so 90 is recorded. On a tie in magnitude the major axis is kept.
        if (Math.Abs(principalStresses[1]) > Math.Abs(principalStresses[0]))
        {
            // Shift by -90 when the angle is positive, by +90 otherwise.
            recordedAngleDeg = (angleDeg > 0.0) ? angleDeg - 90.0 : angleDeg + 90.0;
        }

        // Unit direction vector: axis direction is defined up to sign, so [cosθ, sinθ].
        double angleRad = recordedAngleDeg * Deg2Rad;
        // A new array is allocated on every call despite the work buffer; Accumulate receives a
        // fresh vector each time.
        double[] direction = new double[] { Math.Cos(angleRad), Math.Sin(angleRad) };
        _angleAnalysis.Accumulate(direction);
    }

    /// <summary>
    /// Number of accumulated observations (result points) so far.
    /// </summary>
    public int Count => _angleAnalysis.Count;

    /// <summary>
    /// The internal AngleAnalysis histogram carrying the stress-driven Mohr's-circle angle frequency.
    /// </summary>
    public AngleAnalysis AngleAnalysis => _angleAnalysis;

    /// <summary>
    /// Reset the accumulator to empty state.
    /// </summary>
    public void Clear() => _angleAnalysis.Clear();


    /// <summary>
    /// Compute the Mohr's-circle principal axis angle in degrees for a plane-stress state.
    /// θ_p = 0.5 × atan2(2 × τ_xy, σ_xx − σ_yy) × Rad2Deg
    /// Result is in [-90, +90] degrees.
    /// </summary>
    public static double ComputeMohrCircleAngleDeg(double sigmaXX, double sigmaYY, double tauXY)
    {
        // The factor 0.5 halves the atan2 range of (-180, 180], so θ falls in (-90, 90]. Example:
        // σ_xx = σ_yy with τ_xy > 0 gives 45.
        return 0.5 * Math.Atan2(2.0 * tauXY, sigmaXX - sigmaYY) * Rad2Deg;
    }
}
