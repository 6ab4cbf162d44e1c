using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API;

/// <summary>
/// Per-node lookups take a caller-supplied list to fill, and return false when the node has no
/// data.
/// </summary>
public interface IDisplacementAdapter
{
    int GetNumberOfTimesteps();
    IReadOnlyList<double> GetOutputTimes();
    Rdresref GetRdresrefForResultCase(int ires);
    bool TryGetTimeSeries(int nodeId, List<double[]> timeSeries, double lengthConversionFactor);
}

/// <summary>
/// Node ids are internal ids. The whole-case getter may return null entries for nodes already
/// retrieved, so it is not repeatable.
/// </summary>
public interface IDisplacementCache
{
    /// <summary>
    /// Gets the result for a specific internal node and result case.
    /// </summary>
    double[] GetDisplacement(int internalNodeId, int resultCase, double conversionFactorLength);

    /// <summary>
    /// Gets all results for a result case (value is null if result is missing or was already retrieved!)
    /// </summary>
    IDictionary<int, double[]> GetDisplacement(int resultCase, double conversionFactorLength);

    /// <summary>
    /// Stores the result for a specific internal node and result case.
    /// </summary>
    void StoreDisplacement(int internalNodeId, int resultCase, double[] displacement, bool localCoordinateSystem);

    /// <summary>
    /// Gets all result cases stored in the cache.
    /// </summary>
    IEnumerable<int> GetResultCases();

    /// <summary>
    /// Writes cache to disk
    /// </summary>
    void Flush();

    /// <summary>
    /// Gets the total size of the internal storage of the cache in bytes.
    /// </summary>
    long GetTemporaryFileSizeBytes();

    /// <summary>
    /// Deletes files and folders used for cache.
    /// </summary>
    void CleanUpFiles();

    /// <summary>
    /// Checks whether all displacements for `CaseId` are stored.
    /// Should be used in streaming mode when deleting results is allowed.
    /// </summary>
    public bool AllDisplacementStored(int resultCase);

    /// <summary>
    /// Deletes displacements from a specific result case from RAM explicitly.
    /// </summary>
    public void ClearResultCaseFromMemory(int caseId);
}

/// <summary>
/// Returned load arrays start with the load case, then three forces and three moments.
/// </summary>
public interface ILoadCache
{
    /// <summary>
    /// Gets load result for all internal elements and specific result case related to an analysis instance.
    /// Offset for user defined index: 3500 loads in global node system and 7500 loads in local element system.
    /// </summary>
    /// <param name="resultCase">Result case id of the analysis instance (it is called `mres` in sif API).</param>
    /// <param name="conversionFactorLength">Conversion factor from unit in database to the unit of the loads in the catrule.</param>
    /// <param name="conversionFactorForce">Conversion factor from unit in database to the unit of the loads in the catrule.</param>
    /// <returns>Dictionary where key is internal element id and value is load results as LC,Normal force (XX),Normal force (YY),Normal force (ZZ),Normal moment (XX),Normal moment (YY),Normal moment (ZZ).</returns>
    IDictionary<int, double[]> GetLoads(int resultCase, double conversionFactorForce, double conversionFactorLength);

    /// <summary>
    /// Keyed by internal element id and result case, matching the keys that GetLoads returns.
    /// </summary>
    void StoreLoad(int internalElementId, int resultCase, double[] loads);
}

public interface IBeusloData
{
    /// <summary>
    /// On false, beuslo may be null, so callers must check the result before using the list.
    /// </summary>
    bool TryGetBeusloData(ISifIndex loadElementId, out List<Beuslo>? beuslo);
}
