using System;

namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Static methods for computation of the effective stress after the Von Mises-Hencky hypothesis.
/// <p>Used for computation of Fatigue damage based on the SIN-curve method.</p>
/// </summary>
public static class EffectiveStressVariants
{
    /// <summary>
    /// This threshold is not used by the methods shown here.
    /// </summary>
    public const double ZeroStressVonMisesTolerance = 1e-6;

    /// <summary>
    /// Plane-stress Von Mises-Hencky stress variant.
    /// </summary>
    public static double VonMisesPlaneStress(double sigNormal, double sigParallel, double tauParallel)
    {
        // This is plane stress with one shear term; for pure shear tau = 10, the result is
        // sqrt(300) ≈ 17.32.
        return Math.Sqrt(
            (sigNormal * sigNormal) - (sigNormal * sigParallel) + (sigParallel * sigParallel) +
            (3.0e0 * tauParallel * tauParallel));
    }

    /// <summary>
    /// General Von Mises-Hencky stress variant (three-dimensional)
    /// </summary>
    public static double VonMises(
        double sigxx,
        double sigyy,
        double sigzz,
        double tauxy,
        double tauxz,
        double tauyz)
    {
        // For uniaxial sigxx = 100 with everything else zero, the result is sqrt(0.5 × 20000) =
        // 100.
        return Math.Sqrt((0.5e0 * (((sigxx - sigyy) * (sigxx - sigyy)) +
                                   ((sigyy - sigzz) * (sigyy - sigzz)) +
                                   ((sigzz - sigxx) * (sigzz - sigxx)) +
                                   (6.0e0 * ((tauxy * tauxy) + (tauxz * tauxz) + (tauyz * tauyz))))));
    }
}
