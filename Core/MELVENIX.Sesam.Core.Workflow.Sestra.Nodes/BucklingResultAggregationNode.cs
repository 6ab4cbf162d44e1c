/*
 * Collects code-check results for one run and keeps, for each capacity model and connection pair,
 * the result with the highest maximum usage factor. The expected result count is result cases
 * times capacity models, and it is only known once a completion message arrives. Aggregation
 * therefore starts from whichever comes last, the final result or the completion message. It
 * writes a brief CSV with each model's worst connection and a detailed CSV with every connection
 * sorted by usage, then publishes BucklingResultsAggregatedMessage. Optionally it also publishes
 * every raw result received. The constructor builds the name lookups and a single formatter, and
 * it requires all capacity models in the run to share one reinforcement type.
 */
using System.Collections.Concurrent;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Track ultimate limit state results. Write max usage factors to file and send message.
/// </summary>
public class BucklingResultAggregationNode : AnalysisNetworkNode
{
    private readonly CsvWriter? csvSummaryWriterShort;
    private readonly CsvWriter? csvSummaryWriterLong;
    private readonly UlsResultFormatter formatter;
    private readonly bool storeAllResultsForTesting;

    private readonly string runId;
    /// <summary>
    /// The time step and capacity model counts stay zero until a completion message sets them.
    /// </summary>
    private int numberOfResultsReceived, numberOfTimeSteps, numberOfCapacityModels;
    /// <summary>
    /// Holds the governing result per capacity model and connection pair.
    /// </summary>
    private readonly ConcurrentDictionary<(int capacityModelId, int connectionId), UlsRuleCheckResultWithTimeStamp> resultCache = new();
    private readonly ConcurrentQueue<UlsCodeCheckResult> resultCacheAllForTesting = new();

    private readonly Dictionary<(int capacityModelId, int connectionId), string> stiffenerNameByCapacityModelIdAndConnectionId = [];
    private readonly Dictionary<int, string> capacityModelNameById = [];
    private readonly object aggregationLock = new();
    /// <summary>
    /// Set under aggregationLock so the CSVs are written and published at most once.
    /// </summary>
    private bool hasPublished;

    /// <summary>
    /// Initializes a new instance of the <see cref="BucklingResultAggregationNode"/> class.
    /// </summary>
    /// <param name="ulsCheck"> UlsCheckData object containing all input data. </param>
    public BucklingResultAggregationNode(BucklingCheckInput ulsCheck, string workingDirectory, bool storeAllResultsForTesting) : base(false)
    {
        DefineAction<ProcessingCompletedMessageUls>(ReceiveCompletionMessage);
        DefineAction<UlsCodeCheckResult>(AddCodeCheckResult);

        DefineOutput<BucklingResultsAggregatedMessage>();
        DefineOutput<UlsCodeCheckResults>();

        this.runId = ulsCheck.RunId;
        this.storeAllResultsForTesting = storeAllResultsForTesting;

        string reinforcementDefinition = string.Empty;
        foreach (var capacityModel in ulsCheck.CapacityModels)
        {
            // For a repeated id, the first name is kept.
            capacityModelNameById.TryAdd(capacityModel.Id, capacityModel.Name);
            if (ulsCheck.TryGetCodeChecker(capacityModel, out var codeChecker))
            {
                var repre = UlsCapacityModelHelper.GetEntSGCMnReinforcementStringRepresentation(codeChecker.CapacityModel.Type);
                // The formatter is built from the first model with a code checker; later models
                // only add their criteria definitions.
                formatter ??= new UlsResultFormatter(connectionType: repre,
                    formatCsv: "0.000000E+00", 
                    formatLis: " 0.0000E+00;-0.0000E+00");

                // For example, if the first model yields type A and a later one yields type B,
                // construction fails.
                if (reinforcementDefinition.Length > 0 && repre != reinforcementDefinition)
                {
                    throw new Exception($"Currently, all capacity models within one run must be of the same type.");
                }
                reinforcementDefinition = repre;

                foreach (var connection in codeChecker.CapacityModel.Connections)
                {
                    this.stiffenerNameByCapacityModelIdAndConnectionId[(capacityModel.Id, connection.Id)] =
                        UlsResultFormatter.ReplaceSpecialCharactersByUnderscore(
                            codeChecker.StiffenersAndPlatesOnConnectionId[connection.Id].Stiffener.Name);
                }

                formatter.AppendCriteriaDefinitions(codeChecker.RuleCriteria);
            }
        }
        // Fallback when no capacity model has a code checker.
        formatter ??= new UlsResultFormatter("Undefined", formatCsv: "0.000000E+00", formatLis: " 0.0000E+00;-0.0000E+00");

        if (formatter != null)
        {
            csvSummaryWriterShort = new CsvWriter(System.IO.Path.Combine(workingDirectory, $"{ulsCheck.RunId}_UlsSummaryResultsBrief.csv"));
            csvSummaryWriterLong = new CsvWriter(System.IO.Path.Combine(workingDirectory, $"{ulsCheck.RunId}_UlsSummaryResultsDetailed.csv"));
        }
    }

    /// <summary>
    /// For example, 4 result cases and 3 capacity models give 12 expected results.
    /// </summary>
    int ExpectedNumberOfResults => numberOfTimeSteps * numberOfCapacityModels;

    private void ReceiveCompletionMessage(ProcessingCompletedMessageUls message)
    {
        switch (message.ProcessingType)
        {
            case ProcessingTypeUls.ResultCases:
                // Both cases store the totals and defer aggregation until all results have
                // arrived. Any other processing type aggregates immediately.
                numberOfTimeSteps = message.NumberOfResultCasesProcessed;
                numberOfCapacityModels = message.NumberOfCapacityModelProcessed;
                if (numberOfResultsReceived < ExpectedNumberOfResults)
                {
                    return;
                }
                break;
            case ProcessingTypeUls.CapacityModels:
                this.numberOfTimeSteps = message.NumberOfResultCasesProcessed;
                this.numberOfCapacityModels = message.NumberOfCapacityModelProcessed;
                if (numberOfResultsReceived < ExpectedNumberOfResults)
                {
                    return;
                }
                break;
            default:
                break;
        }

        AggregateAndPublishResults();
    }

    private void AddCodeCheckResult(UlsCodeCheckResult codeCheckResult)
    {
        if (this.runId != codeCheckResult.RunId)
        {
            return;
        }

        if (storeAllResultsForTesting)
        {
            resultCacheAllForTesting.Enqueue(codeCheckResult);
        }

        // Zip pairs results and connection ids by position and stops at the shorter sequence.
        foreach ((var result, var connectionId) in codeCheckResult.Results.Zip(codeCheckResult.ConnectionIds))
        {
            var resultWithTimeInfo = new UlsRuleCheckResultWithTimeStamp
            {
                Result = result,
                Time = codeCheckResult.TimeInstant,
                ResultCaseId = codeCheckResult.ResultCase,
            };
            var key = (codeCheckResult.CapacityModelId, connectionId);

            // Keeps the larger usage factor. Because fg maps NaN to negative infinity, a NaN never
            // replaces a stored value: an existing 0.8 beats a new NaN, while a new 0.5 replaces
            // an existing NaN.
            resultCache.AddOrUpdate(key, resultWithTimeInfo, (_, existing) =>
            {
                return fg(resultWithTimeInfo.Result.MaxUsageFactor) > fg(existing.Result.MaxUsageFactor)
                    ? resultWithTimeInfo
                    : existing;
            });
        }
        // Counts one per message, not per connection, to match the expected count of result cases
        // times models.
        Interlocked.Increment(ref numberOfResultsReceived);

        // The zero check stops aggregation before any completion message has set the expected
        // total.
        if (ExpectedNumberOfResults != 0 && numberOfResultsReceived >= ExpectedNumberOfResults)
        {
            AggregateAndPublishResults();
        }
    }

    private void AggregateAndPublishResults()
    {
        lock (aggregationLock)
        {
            // Guard against double writing if two threads cross the threshold near-simultaneously
            if (hasPublished)
            {
                return;
            }
            
            // Copies the cache so sorting works on a snapshot.
            var sortedResults = new List<KeyValuePair<(int capacityModelId, int connectionId), UlsRuleCheckResultWithTimeStamp>>(resultCache);
            // Sorts descending by usage; double.CompareTo places NaN below all numbers, so NaN
            // entries come last.
            sortedResults.Sort((x, y) => y.Value.Result.MaxUsageFactor.CompareTo(x.Value.Result.MaxUsageFactor));

            //pick only the max value result for each capacity model
            var resultList = new List<KeyValuePair<(int capacityModelId, int connectionId), UlsRuleCheckResultWithTimeStamp>>(capacityModelNameById.Count);
            // Since the list is sorted descending, the first entry seen for each model is that
            // model's maximum.
            var seenCapacityModelIds = new HashSet<int>();
            foreach (var kvp in sortedResults)
            {
                if (seenCapacityModelIds.Add(kvp.Key.capacityModelId))
                {
                    resultList.Add(kvp);
                }
            }

            try
            {
                csvSummaryWriterShort?.WriteHeader(formatter.CreateCsvHeader1());
                csvSummaryWriterLong?.WriteHeader(formatter.CreateCsvHeader3());
                
                foreach (var kvp in resultList)
                {
                    var capacityModelName = capacityModelNameById[kvp.Key.capacityModelId];
                    var rowDataShort = formatter.CreateCsvRow1(capacityModelName, stiffenerNameByCapacityModelIdAndConnectionId[(kvp.Key.capacityModelId, kvp.Key.connectionId)], kvp.Value);
                    csvSummaryWriterShort?.WriteRowOfStrings(rowDataShort);
                }

                foreach (var kvp in sortedResults)
                {
                    // Also yields the criterion that limits the usage.
                    var maxUsage = UlsResultFormatter.GetMaxUsageFactor(kvp.Value.Result, out var limitedBy);

                    var rowDataLong = formatter.CreateCsvRow3(capacityModelNameById[kvp.Key.capacityModelId], kvp.Value.ResultCaseId, kvp.Value.Time, stiffenerNameByCapacityModelIdAndConnectionId[(kvp.Key.capacityModelId, kvp.Key.connectionId)], kvp.Value.Result, maxUsage, limitedBy);
                    csvSummaryWriterLong?.WriteRowOfStrings(rowDataLong);
                }
                // Disposes the writers after writing so the files are closed.
                csvSummaryWriterShort?.Dispose();
                csvSummaryWriterLong?.Dispose();
            }
            catch (Exception e)
            {
                throw new Exception($"Failed to write aggregated results to csv: {e.Message}");
            }
            finally
            {
                // Publishing sits in finally, so downstream still gets the completion message if
                // writing fails. The cleared cache and the flag make later calls return early.
                PublishAsync(new BucklingResultsAggregatedMessage()).GetAwaiter().GetResult();
                hasPublished = true;
                resultCache.Clear();
            }

            if (storeAllResultsForTesting)
            {
                // Snapshots and then clears the raw results before publishing them.
                var ulsCodeCheckResultList = new UlsCodeCheckResults { Results = resultCacheAllForTesting.ToArray() };
                resultCacheAllForTesting.Clear();
                PublishAsync(ulsCodeCheckResultList).GetAwaiter().GetResult();
            }
        }
    }

    /// <summary>
    /// Maps NaN to negative infinity so NaN always loses a greater-than comparison.
    /// </summary>
    internal static double fg(double d) => double.IsNaN(d) ? double.NegativeInfinity : d;
}
