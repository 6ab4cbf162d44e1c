using MELVENIX.Sesam.Core.Sestra.API;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace Tests.Verbs;

/// <summary>The engine's model listener takes the elements whose GELMNT1 card carries a SIF element type number.</summary>
public class SestraModelListenerTests
{
    [Fact]
    public void ShellAndBeamElementsOfTheSifTypesAreTakenAndOthersBlocked()
    {
        var listener = new SestraModelListener([10, 11, 12], null, null!);
        // GELMNT1: nfield, external id, internal id, element type, additional info, node numbers.
        listener.StoreSifCard("GELMNT1", [1], [9, 10, 1, (int)SesamFiniteElementType.FQUS, 0, 1, 2, 3, 4]);
        listener.StoreSifCard("GELMNT1", [2], [7, 11, 2, (int)SesamFiniteElementType.BEAS, 0, 4, 5]);
        listener.StoreSifCard("GELMNT1", [3], [13, 12, 3, (int)SesamFiniteElementType.IHEX, 0, 1, 2, 3, 4, 5, 6, 7, 8]);

        Assert.Equal([12], listener.GetBlockedElementsExternal());
        Assert.Equal([1, 2, 3, 4, 5], listener.GetRegisteredNodesInternalSorted());
    }

    [Fact]
    public void MemoryCacheGivesTheStoredCasesAndAWholeCaseWithScaledTranslations()
    {
        // The streaming listener takes a whole case from the cache in the caller's length unit and instances it with factor 1.
        IDisplacementCache cache = new DisplacementMemoryCache(1, null!);
        cache.StoreDisplacement(1, 5, [1, 1, 1, 1, 1, 1], false);
        cache.StoreDisplacement(1, 2, [1, 2, 3, 4, 5, 6], false);

        Assert.Equal([2, 5], cache.GetResultCases());
        Assert.Equal([0.5, 1, 1.5, 4, 5, 6], cache.GetDisplacement(2, 0.5)[1]);
        Assert.Equal([1, 2, 3, 4, 5, 6], cache.GetDisplacement(1, 2, 1.0));
    }
}
