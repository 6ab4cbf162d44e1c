using System.Collections.Immutable;

using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Variant principal stress 3-1: takes the max principal stress.
/// Outputs one value per result point per time step: the maximum principal stress.
/// </summary>
public class MaxPrincipalStressStrategy : IElementMethodStrategy {
	/// <summary>
	/// Null means no monitoring, and SelectComponents then skips recording.
	/// </summary>
	private readonly IAxisSelectionMonitor? _axisSelectionMonitor;
	private readonly IPrincipalStressSelector _principalStressSelector;

	/// <param name="principalStressSelector">
	/// Selector used for principal stress element selection.
	/// Tests may inject this to supply FE stress values directly.
	/// If null, <see cref="PrincipalStressSelector"/> is used.
	/// </param>
	/// <param name="axisSelectionMonitor">
	/// Optional monitor called after each per-point axis selection,
	/// used to verify that selected axes vary across surface points.
	/// </param>
	public MaxPrincipalStressStrategy(
		IPrincipalStressSelector? principalStressSelector                        = null,
		IAxisSelectionMonitor? axisSelectionMonitor = null)
	{
		// A null selector falls back to the built-in one, so _principalStressSelector is never
		// null.
		_principalStressSelector = principalStressSelector ?? new PrincipalStressSelector();
		_axisSelectionMonitor = axisSelectionMonitor;
	}
	/// <summary>Membrane-only: requires a plane-stress state (at most 3 components).</summary>
	public ImmutableArray<IStrategyPrecondition> Preconditions
		=> ImmutableArray.Create<IStrategyPrecondition>(new MembranePlaneStressPrecondition());

	/// <inheritdoc />
	public int NumberOfPrincipalStressComponents { get { return 1; } }

	/// <inheritdoc />
	public bool CountsSecondPrincipalStress { get { return false; } }

	/// <inheritdoc />
	public void AddPrincipalStresses(
		int resultPointId,
		List<double> principalStressValues,
		SortedDictionary<int,
		Dictionary<int, List<double>>> sortedList
	) {
		// All values go under component 0, matching NumberOfPrincipalStressComponents = 1.
		AddToList(0, resultPointId, principalStressValues, sortedList);
	}

	/// <inheritdoc />
	public void ExtractComponentStress(
		double[] componentStressValues,
		int componentNumber,
		int componentIndex,
		Dictionary<int, List<double>> theList,
		ref double maxPrincipalStress) {
		// Only component numbers 27 and 28 are considered. The larger magnitude wins but keeps its
		// sign, so -150 replaces 120. On a tie the earlier value stays.
		if (componentNumber == 27 || componentNumber == 28) {
			double theValue = componentStressValues[componentIndex];
			if (Math.Abs(theValue) > Math.Abs(maxPrincipalStress)) {
				maxPrincipalStress = theValue;
			}
		}
	}

	/// <inheritdoc />
	public void FinaliseTimeStep(Dictionary<int, List<double>> theList, double maxPrincipalStress) {
		// Zero or one value per result point.
		if (!theList.TryGetValue(0, out List<double>? theComponent)) {
			// The list for component 0 is created on first use; after that, each time step appends
			// exactly one value.
			theComponent = [];
			theList.Add(0, theComponent);
		}
		theComponent.Add(maxPrincipalStress);
	}

	/// <inheritdoc />
	public void SelectComponents(
		WnlContext wnlContext,
		int resultPointId,
		List<(int, List<double> ps, double[] pv)> list,
		double[] principalStresses,
		double[] principalStressDirectionVectors,
		int numberOfPrincipalStresses)
	{
		// Remembered so the code can tell whether the selector added an entry; the selector may
		// add nothing.
		int countBefore = list.Count;
		_principalStressSelector.SelectPrincipalStressComponent(
			wnlContext.IsAssigned,
			wnlContext.WeldNormalLine,
			resultPointId,
			wnlContext.FiniteElementResult,
			list,
			wnlContext.IndexToResultForResultPoint,
			wnlContext.TransformedDirectionCosines,
			wnlContext.RdpointsTransformationMatrix,
			principalStresses,
			principalStressDirectionVectors,
			numberOfPrincipalStresses);
		// The first entry added in this call is reported, and psValues must hold at least one
		// value.
		if (_axisSelectionMonitor is not null && list.Count > countBefore) {
			// Principal stress 1: first (and only) entry of the newly added tuple.
			(_, List<double> psValues, double[] dir) = list[countBefore];
			_axisSelectionMonitor.RecordAxisSelection(
				resultPointId, psValues[0], dir);
		}
	}

	private static void AddToList(int principalStressComponent, int resultPointId, List<double> principalStressValues, SortedDictionary<int, Dictionary<int, List<double>>> sortedList) {
		ElementMethodStrategyHelper.AddToList(principalStressComponent, resultPointId, principalStressValues, sortedList);
	}
}
