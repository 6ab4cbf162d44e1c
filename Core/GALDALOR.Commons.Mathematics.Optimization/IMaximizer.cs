using System;

namespace GALDALOR.Commons.Mathematics.Optimization
{
    /// <summary>
    /// An interface for maximum searching algorithms
    /// </summary>
    public interface IMaximizer
    {
        /// <summary>
        /// Find the maximum of the supplied function
        /// </summary>
        /// <param name="function">the function to find the maximum of</param>
        double[] FindMaximum(Func<double[], double> function);
    }
}
