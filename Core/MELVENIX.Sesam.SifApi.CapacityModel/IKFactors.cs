namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	/// <summary>
	/// K factors for a given axial Stress, Bending Stress or Shear Stress
	/// </summary>
	public interface IKFactors
	{
		/// <summary>
		/// Get the resulting k-factor from all the stress concentration factors
		/// </summary>
		double ResultingKFactor { get; }

		/// <summary>
		/// Get or set GeometricStressConcentrationFactor or StressConcentrationFactor, this will also be used for the black knot load case
		/// </summary>
		double GeometricStressConcentrationFactor { get; set; }

		/// <summary>
		/// Get or set WeldStressConcentrationFactor, this will also be used for the black knot load case
		/// </summary>
		double WeldStressConcentrationFactor { get; set; }

		/// <summary>
		/// Get or set EccentricityStressConcentrationFactor, this will also be used for the black knot load case
		/// </summary>
		double EccentricityStressConcentrationFactor { get; set; }

		/// <summary>
		/// Get or set AngularMismatchFactor, this will also be used for the black knot load case
		/// </summary>
		double AngularMismatchFactor { get; set; }

		/// <summary>
		/// Get or set LateralPanelLoadFactor, this will also be used for the black knot load case
		/// </summary>
		double LateralPanelLoadFactor { get; set; }

		/// <summary>
		/// Get or set Hot Spot Bending Stress Reducition Factor, this will also be used for the black knot load case
		/// </summary>
        double HotSpotBendingStressReductionFactor { get; set; }
	}
}
