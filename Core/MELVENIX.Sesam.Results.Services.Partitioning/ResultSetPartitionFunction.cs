/*
 * Partitions results by result set: the key is the ResultSetId's string form.
 */
using MELVENIX.Sesam.Results.Services.Interfaces;

namespace MELVENIX.Sesam.Results.Services.Partitioning;

public class ResultSetPartitionFunction : IPartitionFunction
{
    public string GetPartition(Result result)
    {
        return result.ResultSetId.ToString();
    }
}
