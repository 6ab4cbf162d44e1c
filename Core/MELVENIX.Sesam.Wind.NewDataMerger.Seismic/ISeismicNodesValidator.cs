/*
 * Checks seismic acceleration and displacement cards, grouped by key, against the configuration
 * and the target node IDs.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

public interface ISeismicNodesValidator
{
   void CheckNodesInSeismicFiles(
        Dictionary<int, List<BNDispl>> seismicAccelerationCards,
        Dictionary<int, List<BNDispl>> seismicDisplacementCards,
        SeismicDataConfiguration configuration,
        List<int> idsOfNodesToApplySeismicLoadsTo);
}
