using System;

namespace GALDALOR.Commons.Mathematics {
	/// <summary>
	/// Interface for interpolation in multiple dimensions
	/// </summary>
	/// <typeparam name="T">dimension to interpolate</typeparam>
	public interface IMultiDimensionalInterpolation<out T> {
		/// <summary>
		/// Interpolate to find F(<paramref name="point"/>) of function <paramref name="function"/>
		/// </summary>
		/// <param name="function">Function to find F(<paramref name="point"/>) of.</param>
		/// <param name="point">Point where to interpolate.</param>
	    double Interpolate(Func<T, double> function, params double[] point);
	}
}
