/*
 * Derives a result's partition key by passing its EntityId to a caller-supplied delegate, so the
 * member partitioning rule lives outside this class.
 */
using System;
using MELVENIX.Sesam.Results.Services.Interfaces;

namespace MELVENIX.Sesam.Results.Services.Partitioning;

public class MemberPartitionFunction : IPartitionFunction
{
    private readonly Func<string, string> getPartitionIdFunction;

    public MemberPartitionFunction(Func<string, string> getPartitionIdFunction)
    {
        this.getPartitionIdFunction = getPartitionIdFunction;
    }

    public string GetPartition(Result result)
    {
        return getPartitionIdFunction.Invoke(result.EntityId);
    }
}
