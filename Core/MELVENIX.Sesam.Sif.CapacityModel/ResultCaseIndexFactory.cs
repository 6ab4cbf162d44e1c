using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Creates instances of objects of type <see cref="IResultCaseIndex"/>.
/// </summary>
public static class ResultCaseIndexFactory
{
    /// <summary>
    /// Create a new <see cref="IResultCaseIndex"/> with the specified check point id and result case id.
    /// </summary>
    /// <param name="checkPointId"> The id of the check point. </param>
    /// <param name="resultCaseId"> The result case id. </param>
    /// <returns> A new instance of type <see cref="IResultCaseIndex"/>.</returns>
    public static IResultCaseIndex Create(int checkPointId, int resultCaseId)
    {
        // A new instance is created on every call; no caching or interning is done here.
        return new ResultCaseIndex(checkPointId, resultCaseId);
    }
}
