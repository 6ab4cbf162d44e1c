using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Mohr-Circle-based principal-stress angle assessment — the new MELVENIX default, whose results the C++
/// SUM16.2 / 2024.06 hot-spot stress post-processor does not compute. This is the DNVLS3C variant and
/// the preferred default for assessing any capacity model (the SESAM-reproducing ShearStress/ENV
/// strategies are opt-in variants).
///
/// Unlike the SESAM-reproducing strategies, the angle here is taken from the stress tensor (SxSy/vxy)
/// through the Mohr-circle calculation, and no warnings are produced - the result can be positive or
/// negative. This strategy has no SESAM counterpart, so the parity-test comparator skips it.
///
/// Method: <c>CapacityModel.Hotspot.FatigueHotspot.MohrCircleAngleStrategy</c>.
/// </summary>
public sealed class MohrCircleAngleStrategy : IAngleAssessmentStrategy {
	/// <inheritdoc />
	public bool IsStandardMethod => false;

	/// <inheritdoc />
	public (SortedDictionary<int, IAngleAnalysis>, IReadOnlyList<string>) Assess(
			(int, int) hotSpotModelId,
			SortedDictionary<int, IAngleAnalysis> hotSpotPrincipalStressAngles,
			SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults) {
		// Built anew on each call; the hotSpotPrincipalStressAngles argument is neither read nor
		// changed.
		SortedDictionary<int, IAngleAnalysis> angleAnalysis = new();
		// Shared by every point in the call; its contents are never read here, which is why no
		// warnings are returned.
		double[] warningArray = new double[2];

		// A fresh computer for each hot-spot point, so accumulated state never carries over from
		// one point to the next.
		foreach (var (hotSpotPoint, hotSpotIndividualResult) in hotSpotFinalResults) {
			PrincipalStressesAndAngleComputer principalStressesComputer = new();
			foreach (HotSpotFinalResult individualPointResult in hotSpotIndividualResult) {
				// Only the first three components (the in-plane tensor) are used, so ListA must
				// hold at least three values.
				double[] surfaceStress = { individualPointResult.StressComponents.ListA[0],
										   individualPointResult.StressComponents.ListA[1],
										   individualPointResult.StressComponents.ListA[2] };
				principalStressesComputer.Accumulate(surfaceStress, warningArray);
			}

			angleAnalysis[hotSpotPoint] = principalStressesComputer.AngleAnalysis;
		}

		// Always an empty warning list; a point with no results still gets the angle analysis of
		// an empty accumulator.
		return (angleAnalysis, Array.Empty<string>());
	}
}
