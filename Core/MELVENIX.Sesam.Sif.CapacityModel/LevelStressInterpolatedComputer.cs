using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Here are the stress level specialised methods.
/// 
/// Recipe: ref to ForStressLevelComputer - one time step.
/// </summary>
public static class LevelStressInterpolatedComputer {

	/// <summary>
	/// This is the stress level method.
	/// 
	/// </summary>
	public static SortedDictionary<int, List<double[]>> ComputeLinearInterpolatedStresses(
			SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
			List<int> internalResultPointIndex,
			CoreDefinitions.SesamFatigueElementCheck elementCheck,
			SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
			SortedDictionary<int, List<double>> distanceToTheXyPlane,
			ITimeStepAndResult result) {

		// Compute level stresses
		List<SortedDictionary<int, ILevelStressInterpolated>> tryForStresses =
			ComputeTheStressesForEachLevel(
				transformedWeldNormalLines,
				internalResultPointIndex,
				elementCheck,
				elementLevels,
				distanceToTheXyPlane,
				result);

		// Keyed by result point index; each list collects one interpolated stress per level, in
		// the ascending order of the level keys in elementLevels.
		SortedDictionary<int, List<double[]>> elementLevelInterpolatedStress = new();

		// A point that is missing at some level just gets a shorter list, so list positions only
		// line up with levels when every level covers the same points.
		foreach (SortedDictionary<int, ILevelStressInterpolated> interpolatedStressSortedDictionaryAtOneLevel in tryForStresses) {
			foreach (KeyValuePair<int, ILevelStressInterpolated> kvpLevelStressInterpolated in interpolatedStressSortedDictionaryAtOneLevel) {
				if (!elementLevelInterpolatedStress.TryGetValue(kvpLevelStressInterpolated.Key, out List<double[]>? value)) {
					value = [];
					elementLevelInterpolatedStress.Add(kvpLevelStressInterpolated.Key, value);
				}

				ILevelStressInterpolated levelStress = kvpLevelStressInterpolated.Value;
				// Interpolate is called once per level and point, after all elements of that level
				// have been accumulated.
				value.Add(levelStress.Interpolate());
			}
		} // For all levels.

		return elementLevelInterpolatedStress;
	}

	/// <summary>
	/// This is the specialized method for mesh density "2 elements per wall thickness".
	/// 
	/// Computes the interpolated stresses for each element level.
	/// </summary>
	private static List<SortedDictionary<int, ILevelStressInterpolated>> ComputeTheStressesForEachLevel(
			SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
			List<int> internalResultPointIndex,
			CoreDefinitions.SesamFatigueElementCheck elementCheck,
			SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
			SortedDictionary<int, List<double>> distanceToTheXyPlane,
			ITimeStepAndResult result) {

		// Stress occurs at each level
		List<SortedDictionary<int, ILevelStressInterpolated>> elementLevelStressList = [];

		// One dictionary per level, in ascending level key order; the caller depends on this order
		// when it appends per point.
		foreach (KeyValuePair<int, List<ElementLevelEntry>> kvpA in elementLevels) {
			elementLevelStressList.Add(
				ComputeThisLevelStresses(
					transformedWeldNormalLines,
					internalResultPointIndex,
					elementCheck,
					distanceToTheXyPlane,
					result,
					kvpA.Value));
		} // For each level

		return elementLevelStressList;
	}

	/// <summary>
	/// Computes stresses at each level.
	/// Method - Size of result - and behaviour depends on SesamFatigueElementCheck.
	/// </summary>
	private static SortedDictionary<int, ILevelStressInterpolated> ComputeThisLevelStresses(
			SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
			List<int> internalResultPointIndex,
			CoreDefinitions.SesamFatigueElementCheck elementCheck,
			SortedDictionary<int, List<double>> distanceToTheXyPlane,
			ITimeStepAndResult result,
			List<ElementLevelEntry> thisLevel) {

		// Only the two centre-line and shell-centre checks are supported here; every other check
		// value throws below.
		if (elementCheck == CoreDefinitions.SesamFatigueElementCheck.ShellCentreResultsHotspotStress
			|| elementCheck == CoreDefinitions.SesamFatigueElementCheck.CentreLineResultsHotspotStress) {
			return ComputeThisLevelStressesCentreSurfacePoints(
				transformedWeldNormalLines,
				internalResultPointIndex,
				distanceToTheXyPlane,
				result,
				thisLevel);
		}

		throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressInterpolatedComputer.ComputeThisLevelStresses - Illegal SesamFatigueElementCheck = " + elementCheck.ToString());
	} // End of element methods

	/// <summary>
	/// Method "2 el per WT on middle surface".
	/// 
	/// Interpolated stresses for either elements or group of elements - for one level.
	/// 
	/// 
	/// For each level we need to know:
	///		the stress. 
	///		the distance to the XY-plane for each concept. 
	///		the id of the concept
	///
	/// Method - The results are transformed two times:
	///		into the position where the element cuts the XY-plane.
	///		into the normal-line to the weld.
	///
	/// Stress level computer variant: Only on MidSurface result points.
	/// 
	/// </summary>
	private static SortedDictionary<int, ILevelStressInterpolated> ComputeThisLevelStressesCentreSurfacePoints(
			SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
			List<int> internalResultPointIndex,
			SortedDictionary<int, List<double>> distanceToTheXyPlane,
			ITimeStepAndResult result,
			List<ElementLevelEntry> thisLevel) {

		// No. of interpolation positions is defined in internalResultPointIndex. And currently 0.0 and 1.0.
		SortedDictionary<int, ILevelStressInterpolated> elementLevelStress = [];

		// For each element - compute average stress in the centre of the surface.
		foreach (ElementLevelEntry levelEntry in thisLevel) {
			// Element stress is now transformed to the position in the XY-plane and to altering grid-lines using the information in the weldNormalLine.

			if (!distanceToTheXyPlane.TryGetValue(levelEntry.ElementIdentifier, out List<double>? howFarToTheXyPlane)) {
				// Every element on a level must have distances, one per result it returns; a
				// missing entry stops the whole computation rather than skipping the element.
				throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressInterpolatedComputer.ComputeThisLevelStressesCentreSurfacePoints - No distance found.");
			}

			// The i-th result is paired by position with internalResultPointIndex[i] and
			// howFarToTheXyPlane[i], so both lists must hold at least as many entries as results,
			// or indexing throws.
			List<HotSpotResult> results = result.GetResult(levelEntry.ElementIdentifier);

			// 2D Element: Transposition to point where element cuts the XY-plane and rotated to the normal of the local weldline.
			if (!transformedWeldNormalLines.TryGetValue(levelEntry.ElementIdentifier, out ITransformedWeldNormalLine? weldNormalLineTransformation)) {
				// This should not happend.
				throw new ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressInterpolatedComputer.ComputeThisLevelStressesCentreSurfacePoints - No weld normal line transformation found.");
			}

			// Counts results within this element only, so it restarts at zero for each element.
			int stressTensorComponentIndex = 0;
			foreach (HotSpotResult thisResult in results) {
				// Elements on the same level that share a result point index add into one
				// accumulator, which gives the average across those elements.
				if (!elementLevelStress.TryGetValue(internalResultPointIndex[stressTensorComponentIndex], out ILevelStressInterpolated? theLevelStress)) {
					theLevelStress = LevelStressInterpolatedFactory.Create();
					elementLevelStress.Add(internalResultPointIndex[stressTensorComponentIndex], theLevelStress);
				}

				// Transposition of stress-tensor.

				// 3D SESAM to 2D surface+orthogonal.
				double[] alignedStress = weldNormalLineTransformation.GetTransformedWeldNormalLine(thisResult.ResultPointId);
				// Only the first stress component list (ListA) is taken into the 2D state.
				double[] stressIn2d = StressAlignmentComputer.StressState2D(alignedStress, thisResult.StressComponents.ListA);

				double howFarHowFar = howFarToTheXyPlane[stressTensorComponentIndex];
				// The absolute distance is passed as a weight, and the side of the XY-plane is
				// passed separately as a flag; a distance of exactly 0.0 counts as the
				// non-negative side.
				theLevelStress.AccumulateStress(stressIn2d, Math.Abs(howFarHowFar), howFarHowFar < 0.0);

				stressTensorComponentIndex++;
			} // At each result
		} // For each element

		return elementLevelStress;
	}
} // End of stress level computer
