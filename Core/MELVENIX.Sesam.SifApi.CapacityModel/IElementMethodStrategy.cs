using System.Collections.Generic;
using System.Collections.Immutable;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{

    /// <summary>
    /// Carries the per-element-method rules for picking and storing principal stresses. The call
    /// order is SelectComponents, then AddPrincipalStresses and ExtractComponentStress for each
    /// level and result point, then FinaliseTimeStep once per time step.
    /// </summary>
    public interface IElementMethodStrategy
    {
        /// Number of principal stress components (1 or 2).
        int NumberOfPrincipalStressComponents { get; }

        /// <summary>
        /// Called once per result point per time step to store principal stresses (ordered by absolute magnitude).
        /// </summary>
        /// <param name="resultPointId">Result point index.</param>
        /// <param name="principalStressValues">Principal stress values.</param>
        /// <param name="sortedList">Sorted list with cycle name, result point index, and stress values.</param>
        void AddPrincipalStresses(int resultPointId, List<double> principalStressValues, SortedDictionary<int, Dictionary<int, List<double>>> sortedList);

        /// <summary>
        /// Called per level stress per output component index to extract the appropriate value.
        /// Sets maxPrincipalStress to the magnitude of the extracted value.
        /// </summary>
        /// <param name="componentStressValues">Level stress values at a specific result point.</param>
        /// <param name="componentNumber">1-based index of the required output component.</param>
        /// <param name="componentIndex">0-based index of the required output component.</param>
        /// <param name="theList">List for the current result point (at a specific normal line level).</param>
        /// <param name="maxPrincipalStress">The maximum principal stress for state in at least one point.</param>
        void ExtractComponentStress(double[] componentStressValues, int componentNumber, int componentIndex, Dictionary<int, List<double>> theList, ref double maxPrincipalStress);

        /// <summary>
        /// Called once after all levels and result points have been processed for a time step.
        /// Updates the running maximum and handles second principal stress if needed.
        /// </summary>
        /// <param name="theList"> List for the result point.</param>
        /// <param name="maxPrincipalStress">The maximum principal stress for state in at least one point.</param>
        void FinaliseTimeStep(Dictionary<int, List<double>> theList, double maxPrincipalStress);

        /// <summary>
        /// Indicates whether the second principal stress is counted.
        /// </summary>
        bool CountsSecondPrincipalStress { get; }

        /// <summary>
        /// Select the principal stresses to add, replacing the assumptions done
        /// principalStresses = [S1, 0, 0] and principalStressDirectionVectors = [DirectionCosines[0],[0,0,0],[0,0,0]]
        /// </summary>
        /// <param name="wnlContext">WeldNormalLine context</param>
        /// <param name="resultPointId">Result point identification number</param>
        /// <param name="list">An empty list of three tuples to be populated initially with a zero at a maximum of three times.</param>
        /// <param name="principalStresses">The three principal stress results for the result point.</param>
        /// <param name="principalStressDirectionVectors">The three principal stress directions for the result point.</param>
        /// <param name="numberOfPrincipalStresses">The number of principal stresses to consider.</param>
        void SelectComponents(WnlContext wnlContext, int resultPointId, List<(int, List<double> ps, double[] pv)> list, double[] principalStresses, double[] principalStressDirectionVectors, int numberOfPrincipalStresses);

        /// <summary>
        /// Per-task preconditions the caller must satisfy before invoking this strategy.
        /// </summary>
        ImmutableArray<IStrategyPrecondition> Preconditions { get; }
    }
}
