using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Fourier;

/// <summary>
/// A function that is 1 between 0 and N and smoothly tapering to 0 at ti.
/// 
/// See Planck-taper window from https://en.wikipedia.org/wiki/Window_function#Planck-taper_window.
/// </summary>
public class WindowPlanckTaper : IScalarFunction
{
    private readonly double N;
    private readonly double ti;
    private readonly double epsilonN;

    /// <summary>
    /// Initializes a new instance of the <see cref="WindowPlanckTaper"/> class.
    /// </summary>
    /// <param name="ti">ti - center of maximum/flat area.</param>
    /// <param name="epsilon">epsilon - width of unit plateau, as a fraction of the whole interval. In (0, 0.5].</param>
    /// <param name="N">N - number of time steps.</param>
    public WindowPlanckTaper(double ti, double epsilon, double N)
    {
        this.N = N;
        this.ti = ti;
        epsilonN = epsilon * N;
    }

    /// <summary>
    /// The value at a point in time.
    /// </summary>
    /// <param name="t">The point in time.</param>
    /// <returns></returns>
    public double Value(double t)
    {
        // Shapes are mirrored as if ti were 0; a dist below zero or above N is not folded back
        // into range.
        double dist = t - ti;
        //Assume symmetric around N/2
        if (dist > N / 2d)
            dist = N - dist;

        // Returning early also keeps the division by dist from ever running at zero.
        if (dist <= 0d)
            return 0d;
        // Both exponent terms grow without bound near 0 and near epsilonN, so the value moves
        // smoothly from 0 to 1 across the taper.
        if (dist < epsilonN)
            return 1 / (1 + System.Math.Exp(epsilonN / dist - epsilonN / (epsilonN - dist)));

        return 1;
    }
}
