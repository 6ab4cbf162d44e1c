/*
 * Holds the hot spot results of one time step in lists under integer keys kept in sorted order;
 * GetResult returns the list for one element id.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITimeStepAndResult
{
    IFiniteElementResultCase TimeStep { get; }

    List<HotSpotResult> GetResult(int elementId);

    SortedDictionary<int, List<HotSpotResult>> Results { get; }
}
