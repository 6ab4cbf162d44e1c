namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	/// <summary>
	/// Interface for FatigueExtrapolateDimension
	/// </summary>
	public interface IFatigueExtrapolateDimension
	{
		/// <summary>
		/// The analysis model node number
		/// </summary>
		int NodeNumber { get; }

		/// <summary>
		/// User-defined fatigue extrapolate dimension
		/// </summary>
		double Dimension { get; set; }
	}
}
