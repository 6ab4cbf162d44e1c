using System;

namespace GALDALOR.Commons.Mathematics {
    /// <summary>
    /// Performs integration of a function <code>f</code> in domain (a,b)
    /// </summary>
    public interface IFunctionIntegrator {
        /// <summary>
        /// Performs integration of a function <code>f</code> in domain (a,b)
        /// </summary>
        /// <param name="f">Function to integrate</param>
        /// <param name="a">Lower bound of the integral - "x=a"</param>
        /// <param name="b">Upper bound of the integral - "x=b"</param>
        double Integrate (Func<double, double> f, double a, double b);
    }
}
