using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
///   Stress result to be provided to
///   <see cref="M:IHotSpotModel.CalculateCycleParametersAsync" />.
/// </summary>
public readonly struct HotSpotResult
{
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
