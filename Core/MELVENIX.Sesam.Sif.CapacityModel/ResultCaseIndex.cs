namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Pair of (checkPointId, resultCaseId) uniquely identifies a time history
/// without needing to guess composite keys with positive or negative sign.
/// </summary>
public class ResultCaseIndex : SifApi.CapacityModel.IResultCaseIndex
{
    /// <summary>
    /// Check point id
    /// </summary>
    public int CheckPointId { get; }

    /// <summary>
    /// Result case id
    /// </summary>
    public int ResultCaseId { get; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="checkPointId"> Check point id </param>
    /// <param name="resultCaseId"> Result case id </param>
    public ResultCaseIndex(int checkPointId, int resultCaseId)
    {
        // The two ids are kept as separate fields instead of being combined into one signed
        // composite key.
        CheckPointId = checkPointId;
        ResultCaseId = resultCaseId;
    }
}
