namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	/// <summary>
	/// Data type H resulting from hot spot stress ranging fatgue calculation
	/// </summary>
	public interface IFatigueCurveFit
	{
		/// <summary>
		/// S-N Curve fit ccefficient
		/// </summary>
		double[] Coefficients { get; }

		/// <summary>
		/// Compute the y value of the least squares curve fit for the given x value
		/// </summary>
		/// <param name="x">Independent variable for the least squares curve</param>
		/// <returns>The computed y value</returns>
		double Compute(double x);

		/// <summary>
		/// Compute the derivative of the least squares curve fit for the given X value
		/// </summary>
		/// <param name="x">The independent variable of the least squares curve</param>
		/// <returns>The derivative for the least squares curve for the given x value</returns>
		double ComputeDerivative(double x);
	}
}
