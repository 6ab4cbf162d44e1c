using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Fourier;

/// <summary>
/// A function that is 1 around ti and smoothly tapering to 0 at ti + N.
/// 
/// See https://en.wikipedia.org/wiki/Window_function#Tukey_window.
/// </summary>
public class WindowTukey : IScalarFunction
{
    private readonly double N;
    private readonly double ti;
    private readonly double alphaN;

    /// <summary>
    /// Initializes a new instance of the <see cref="WindowTukey"/> class.
    /// </summary>
    /// <param name="ti">ti - center of maximum/flat area.</param>
    /// <param name="alpha">alpha - width of unit plateau, as a fraction of the whole interval. In (0, 1].</param>
    /// <param name="N">N - number of time steps.</param>
    public WindowTukey(double ti, double alpha, double N)
    {
        this.N = N;
        this.ti = ti;
        alphaN = alpha * N;
    }

    /// <summary>
    /// The value at a point in time.
    /// </summary>
    /// <param name="t">The point in time.</param>
    /// <returns></returns>
    public double Value(double t)
    {
        double dist = t - ti;
        //Assume symmetric around N/2
        if (dist > N / 2d)
            dist = N - dist;

        // At the folded ends the window is forced to 0, which also covers t before ti.
        if (dist <= 0d)
            return 0d;
        // The taper spans alphaN/2 at each end; at dist = alphaN/2 the cosine term gives exactly
        // 1, matching the plateau.
        if (dist < alphaN / 2d)
            return 0.5 * (1 - System.Math.Cos(2 * System.Math.PI * dist / alphaN));

        return 1;
    }
}
