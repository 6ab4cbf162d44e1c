using System;

namespace GALDALOR.Commons.Mathematics.Optimization
{
	/// <summary>
	/// An interface for minimum seeking algorithms.
	/// </summary>
	public interface IMinimizer {

		/// <summary>
		/// Find a minimum of a cost function, ie a vector that minimises the output of the supplied function.
		/// </summary>
		/// <param name="function">the function to find the minimum of</param>
	    double[] FindMinimum(Func<double[], double> function);
	}
}
