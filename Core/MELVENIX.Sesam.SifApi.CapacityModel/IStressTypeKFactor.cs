namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	/// <summary>
	/// K-factors for the respective stress type: axial, bending and shear
	/// </summary>
	public interface IStressTypeKFactor
	{
		/// <summary>
		/// Get the input for axial stress
		/// </summary>
		IKFactors AxialStress { get; }
	
		/// <summary>
		/// Get the input for bending stress
		/// </summary>
		IKFactors BendingStress { get; }

		/// <summary>
		/// Get the input for shear stress
		/// </summary>
		IKFactors ShearStress { get; }
	}
}
