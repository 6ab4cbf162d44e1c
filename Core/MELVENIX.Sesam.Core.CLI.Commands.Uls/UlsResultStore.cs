/*
 * Collects code check results posted from concurrent work and groups them by run id.
 * UlsResultStore creates one UlsResultCache per RunId on first use. Each cache keeps the highest
 * buckling result per capacity model and the highest yield usage factor per element. Optionally,
 * it also keeps every buckling result keyed by capacity model and result case. A cache also counts
 * the buckling results posted to it, and the getters expose these collections to readers.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls;

public class UlsResultCache
{
    /// <summary>
    /// Incremented only through Interlocked, so concurrent posts do not lose counts.
    /// </summary>
    private int numberOfPostedUlsCodeCheckResults = 0;
    // Store only the highest uf for each capacity model
    private ConcurrentDictionary<int, UlsCodeCheckResult> maxBucklingResults = new ConcurrentDictionary<int, UlsCodeCheckResult>();
    // Store all results for each capacity model
    private ConcurrentDictionary<(int capacityModelId, int resultCase), UlsCodeCheckResult> allBucklingResults = new ConcurrentDictionary<(int, int), UlsCodeCheckResult>();
    private ConcurrentDictionary<int, double> maxYieldResults = new ConcurrentDictionary<int, double>();

    public int NumberOfPostedUlsCodeCheckResults => numberOfPostedUlsCodeCheckResults;

    public void PostResult(UlsCodeCheckResult result, bool storeAllResults)
    {
        // The lock makes the read-compare-replace atomic; otherwise two concurrent posts for one
        // model could both read the old maximum, and the lower one could be written last.
        lock (maxBucklingResults)
        {
            if (maxBucklingResults.TryGetValue(result.CapacityModelId, out var currentResult))
            {
                // Strictly greater: a later result with an equal MaxUf leaves the first one in
                // place.
                if (result.MaxUf > currentResult.MaxUf)
                    maxBucklingResults[result.CapacityModelId] = result;
            }
            else
            {
                maxBucklingResults[result.CapacityModelId] = result;
            }
            if (storeAllResults)
            {
                // Posting the same capacity model and result case again overwrites the earlier
                // entry.
                allBucklingResults[(result.CapacityModelId, result.ResultCase)] = result;
            }
        }
        // Counts every buckling post, including those that neither replaced the maximum nor were
        // stored; yield posts are not counted.
        Interlocked.Increment(ref numberOfPostedUlsCodeCheckResults);
    }

    public void PostResult(YieldStressElementResult result)
    {
        lock (maxYieldResults)
        {
            if (maxYieldResults.TryGetValue(result.ElementNumber, out var currentResult))
            {
                // Picks the criterion with the largest Value and compares its UsageFactor with the
                // stored one.
                var resultValue = result.CriteriaResults.MaxBy(u => u.Value).UsageFactor;
                if (resultValue > currentResult)
                {
                    maxYieldResults[result.ElementNumber] = result.CriteriaResults.MaxBy(u => u.Value).UsageFactor;
                }
            }
            else
            {
                maxYieldResults[result.ElementNumber] = result.CriteriaResults.MaxBy(u => u.Value).UsageFactor;
            }
        }
    }

    /// <summary>
    /// ConcurrentDictionary.Values returns a snapshot of the maxima at the time of the call.
    /// </summary>
    public IEnumerable<UlsCodeCheckResult> GetBucklingResults() => maxBucklingResults.Values;

    /// <summary>
    /// Returns the live dictionary, so later posts remain visible through it.
    /// </summary>
    public IDictionary<(int, int), UlsCodeCheckResult> GetAllBucklingResults() => allBucklingResults;

    public IEnumerable<(int, double)> GetYieldResults() => this.maxYieldResults.Select(kvp => (kvp.Key, kvp.Value));
}

internal sealed class UlsResultStore
{
    /// <summary>
    /// Keyed by the RunId carried on each posted result.
    /// </summary>
    private readonly ConcurrentDictionary<string, UlsResultCache> resultCacheByRunId = new();
    private readonly bool storeAllResultsToCache;

    /// <summary>
    /// Not written by this class; callers fill this dictionary and YieldResultCases per run id.
    /// </summary>
    public ConcurrentDictionary<string, IEnumerable<(int, double)>> YieldMaxResults { get; } = new();

    public ConcurrentDictionary<string, IEnumerable<int>> YieldResultCases { get; } = new();

    /// <summary>
    /// The flag is passed to every cache post and decides whether all buckling results are kept per
    /// run.
    /// </summary>
    public UlsResultStore(bool storeAllResultsToCache = false)
    {
        this.storeAllResultsToCache = storeAllResultsToCache;
    }

    /// <summary>
    /// GetOrAdd ensures that concurrent first posts for one run end up in a single stored cache.
    /// </summary>
    public void StoreCodeCheckResult(UlsCodeCheckResult result)
        => resultCacheByRunId.GetOrAdd(result.RunId, _ => new UlsResultCache()).PostResult(result, storeAllResultsToCache);

    /// <summary>
    /// Flattens per-run maxima, so the same capacity model id can appear once for each run.
    /// </summary>
    public IEnumerable<UlsCodeCheckResult> GetCodeCheckResults()
        => resultCacheByRunId.Values.SelectMany(rc => rc.GetBucklingResults());

    /// <summary>
    /// Yields one count per run in dictionary order, without the run ids.
    /// </summary>
    public IEnumerable<int> GetNumberOfUlsCheckResultsFlattenedPerRun()
        => resultCacheByRunId.Values.Select(rc => rc.NumberOfPostedUlsCodeCheckResults);

    public IEnumerable<IDictionary<(int, int), UlsCodeCheckResult>> GetAllBucklingResults()
        => resultCacheByRunId.Values.Select(rc => rc.GetAllBucklingResults());
}
