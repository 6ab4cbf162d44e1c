using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Data type H resulting from hot spot stress ranging fatgue calculation
    /// </summary>
    public interface IFatigueCurveFitData
	{
		/// <summary>
		/// List of Abscissa values
		/// </summary>
		List<double> Abscissas { get; }

		/// <summary>
		/// List of Ordinate values
		/// </summary>
		List<double> Ordinates { get; }
	}
}
