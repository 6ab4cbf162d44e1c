namespace GALDALOR.Commons.Mathematics
{
	/// <summary>
	/// Interface for an interpolation rule.
	/// </summary>
	/// <typeparam name="T">The type to perform the interpolation between.</typeparam>
	public interface IInterpolationOperations<T>
	{
		/// <summary>
		/// Performs a linear interpolation of the type in question, at the point
		/// between a and b at a position specified by t.
		/// (a + (b-a)*t)
		/// </summary>
		/// <param name="a">a</param>
		/// <param name="b">b</param>
		/// <param name="t">The point on the interval to find the interpolated value.</param>
		/// <returns>a + (b-a)*t</returns>
		T LinearInterpolation(T a, T b, double t);
	}
}
