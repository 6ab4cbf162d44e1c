namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Collects principal stress histories per result point and returns them for the check-point
/// analysis data, the way ITurningPointHistoryAccumulator does for turning points.
/// </summary>
public interface IStressHistoryAccumulator
{
    /// <summary>
    /// The map turns internal result point indices into result point numbers for the returned
    /// histories.
    /// </summary>
    IReadOnlyList<ResultPointStressHistory> GetStressHistories(IReadOnlyDictionary<int, int> indexToNumber);
}
