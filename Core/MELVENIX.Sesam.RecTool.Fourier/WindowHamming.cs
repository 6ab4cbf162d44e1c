using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Fourier;

/// <summary>
/// Hamming's function.
/// </summary>
/// <seealso cref="WindowHann" />
public class WindowHamming: WindowHann
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WindowHamming"/> class.
    /// </summary>
    /// <param name="ti">ti - center of peak.</param>
    /// <param name="N">N - number of time steps.</param>
    public WindowHamming(double ti, double N) : base(ti, 0.5434782608695652d, N)
    {
    }
}
