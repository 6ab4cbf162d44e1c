using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Element method strategy for screening based on the two in-plane principal stresses.
/// Per result point, all principal stress components are selected through the configured principal stress selector.
/// Uses 2 principal stress components exclusively.
/// </summary>
public class Screening2DStrategy : IElementMethodStrategy
{
    private readonly IPrincipalStressSelector _principalStressSelector;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="principalStressSelector"> Used to select the principal stress components. </param>
    public Screening2DStrategy(IPrincipalStressSelector principalStressSelector = null)
    {
        // A null selector falls back to the default PrincipalStressSelector, so the field is never
        // null.
        _principalStressSelector = principalStressSelector ?? new PrincipalStressSelector();
    }

    /// <summary>
    /// The Screening strategy requires plane stress because it uses 2 principal stress components. Thick shell elements must be reduced to plane stress state before principal stress computation.
    /// </summary>
    public System.Collections.Immutable.ImmutableArray<IStrategyPrecondition> Preconditions =>
        System.Collections.Immutable.ImmutableArray.Create<IStrategyPrecondition>(new PlaneStressPrecondition());

    /// <summary>
    /// The number of principal stress components to be requested from the engine.
    /// </summary>
    public int NumberOfPrincipalStressComponents => 2;

    /// <summary>
    /// Whether the second principal stress should be counted toward analysis inconsistency checks.
    /// </summary>
    public bool CountsSecondPrincipalStress => true;

    /// <summary>
    /// Called by the decoder for each result point.
    /// Adds both principal stress components to the appropriate dictionaries.
    /// </summary>
    /// <param name="resultPointId"> The result point identifier. </param>
    /// <param name="principalStressValues"> The principal stress values (2 entries expected). </param>
    /// <param name="sortedList"> The sorted directory built by the decoder. </param>
    public void AddPrincipalStresses(int resultPointId, List<double> principalStressValues, SortedDictionary<int, Dictionary<int, List<double>>> sortedList)
    {
        // Components 0 and 1 are added in order; this assumes principalStressValues holds at least
        // two entries.
        AddToList(principalStressComponent: 0, resultPointId, principalStressValues, sortedList);
        AddToList(principalStressComponent: 1, resultPointId, principalStressValues, sortedList);
    }

    /// <summary>
    /// Called by the decoder for each stress component.
    /// Only components 27 and 28 (principal stress 1 and 2) are collected by this strategy.
    /// </summary>
    /// <param name="componentStressValues"> The stress component values. </param>
    /// <param name="componentNumber"> The stress result component number. </param>
    /// <param name="componentIndex"> The index within the array. </param>
    /// <param name="theList"> The dictionary for the current principal stress component. </param>
    /// <param name="maxPrincipalStress"> The maximum absolute principal stress; not used by this strategy. </param>
    public void ExtractComponentStress(double[] componentStressValues, int componentNumber, int componentIndex, Dictionary<int, List<double>> theList, ref double maxPrincipalStress)
    {
        // Component 27 is stored under key 0 and component 28 under key 1, matching the component
        // indices used in AddPrincipalStresses.
        if (componentNumber == 27)
        {
            var s1 = componentStressValues[componentIndex];
            // The list for each key is created on first use, so values from later time steps are
            // appended to the same list.
            if (!theList.TryGetValue(key: 0, out var principal1List))
            {
                principal1List = new List<double>();
                theList.Add(key: 0, principal1List);
            }
            principal1List.Add(s1);
            return;
        }

        // Every other component number is ignored, and maxPrincipalStress is left unchanged.
        if (componentNumber == 28)
        {
            var s2 = componentStressValues[componentIndex];
            if (!theList.TryGetValue(key: 1, out var principal2List))
            {
                principal2List = new List<double>();
                theList.Add(key: 1, principal2List);
            }
            principal2List.Add(s2);
        }
    }

    /// <summary>
    /// Called by the decoder at the end of each time step.
    /// </summary>
    /// <param name="theList"> The dictionary for the current component. </param>
    /// <param name="maxPrincipalStress"> The maximum absolute principal stress among principal stresses. </param>
    public void FinaliseTimeStep(Dictionary<int, List<double>> theList, double maxPrincipalStress)
    {
        // No per-time-step trimming needed for this strategy.
    }

    /// <summary>
    /// Selects all principal stress range components.
    /// Validates that exactly 2 principal stresses are provided (Screening requires plane stress).
    /// </summary>
    public void SelectComponents(WnlContext wnlContext, int resultPointId, List<(int, List<double> ps, double[] pv)> list, double[] principalStresses, double[] principalStressDirectionVectors, int numberOfPrincipalStresses)
    {
        // The count is checked before selection so that a stress state that is not plane fails
        // here with a clear message instead of failing later inside the selector.
        if (numberOfPrincipalStresses != 2)
        {
            throw new InvalidOperationException(
                $"Screening2D requires exactly 2 principal stresses but received {numberOfPrincipalStresses}. " +
                "Thick shell elements must be reduced to plane stress state before principal stress computation.");
        }

        // Arguments are passed in the selector's own order, with direction vectors before
        // stresses, which differs from this method's parameter order.
        _principalStressSelector.SelectAllPrincipalStressComponents(resultPointId, list, principalStressDirectionVectors, principalStresses, numberOfPrincipalStresses);
    }

    /// <summary>
    /// Adds a principal stress value to the appropriate dictionary for a given component.
    /// Creates sub-dictionary if it does not exist.
    /// </summary>
    private static void AddToList(int principalStressComponent, int resultPointId, List<double> principalStressValues, SortedDictionary<int, Dictionary<int, List<double>>> sortedList)
    {
        ElementMethodStrategyHelper.AddToList(principalStressComponent, resultPointId, principalStressValues, sortedList);
    }
}
