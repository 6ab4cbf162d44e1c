using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Fourier
{
    /// <summary>
    /// Generalized Hann's function
    /// </summary>
    public class WindowHann : IScalarFunction
    {
        private readonly double N;
        private readonly double ti;
        private readonly double a0;


        /// <summary>
        /// Initializes a new instance of the <see cref="WindowHann"/> class.
        /// </summary>
        /// <param name="ti">ti - center of peak.</param>
        /// <param name="a0">Window parameter.</param>
        /// <param name="N">N - number of time steps.</param>
        public WindowHann(double ti, double a0, double N)
        {
            this.N = N;
            this.ti = ti;
            this.a0 = a0;
        }

        /// <summary>
        /// The value at a point in time.
        /// </summary>
        /// <param name="t">The point in time.</param>
        /// <returns></returns>
        public double Value(double t)
        {
            // Phase is measured from ti, so at t = ti the cosine is 1 and the value is 2*a0 - 1,
            // rising to 1 at half a period.
            double dist = t - ti;
            // With a0 = 0.5 this is the classic Hann form, which is 0 at ti.
            return a0 - (1d - a0) * System.Math.Cos(2 * System.Math.PI * dist / N);
        }
    }
}
