using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
///   Stress result to be provided to
///   <see cref="M:IHotSpotModel.CalculateCycleParametersAsync" />.
/// </summary>
public readonly struct HotSpotResult
{
   /// <summary>
   /// The stress of a result point with its principal stresses: the principal stresses are
   /// written to <paramref name="principalStresses"/> and their direction vectors (three entries
   /// each) to <paramref name="principalStressDirectionVectors"/>, both work buffers of the
   /// caller; <see cref="Direction"/> holds the direction vectors, ordered by ascending principal
   /// stress amplitude when asked.
   /// </summary>
   public HotSpotResult(int id, PairList<double> stressComponents, List<FiniteElementResultDescription> components, IPrincipalStressComputer principalStressComputer, double[] principalStresses, double[] principalStressDirectionVectors, bool ascendingAmplitudeOrder)
   {
      ResultPointId = id;
      StressComponents = stressComponents;
      StressComponentTypes = new List<FiniteElementResultDescription>(components);
      StressComponentIndex = new SortedDictionary<int, int>();
      for (int i = 0; i < components.Count; i++)
         StressComponentIndex[components[i].ComponentNumber] = i;

      // The overload without an output buffer fills the computer's PrincipalStresses and DirectionVectors.
      principalStressComputer.ComputePrincipalStresses(stressComponents.ListA, components);
      var values = principalStressComputer.PrincipalStresses;
      for (int i = 0; i < values.Count && i < principalStresses.Length; i++)
         principalStresses[i] = values[i];
      var order = Enumerable.Range(0, values.Count).ToList();
      if (ascendingAmplitudeOrder)
         order = order.OrderBy(i => Math.Abs(values[i])).ToList();
      Direction = new List<double[]>();
      foreach (int i in order)
      {
         var vector = principalStressComputer.DirectionVectors[i];
         Direction.Add((double[])vector.Clone());
         for (int k = 0; k < vector.Length && 3 * i + k < principalStressDirectionVectors.Length; k++)
            principalStressDirectionVectors[3 * i + k] = vector[k];
      }
   }

   public int ResultPointId { get; }
   public PairList<double> StressComponents { get; }
   public List<FiniteElementResultDescription> StressComponentTypes { get; }
   /// <summary>
   /// Sorted map between integer keys and positions; read alongside StressComponentTypes and
   /// StressComponents.
   /// </summary>
   public SortedDictionary<int, int> StressComponentIndex { get; }
   /// <summary>
   /// One direction array per entry; length per array is not fixed by this type.
   /// </summary>
   public List<double[]> Direction { get; }
}
