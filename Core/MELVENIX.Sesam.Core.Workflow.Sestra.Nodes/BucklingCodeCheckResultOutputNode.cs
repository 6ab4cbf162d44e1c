/*
 * Writes each capacity model's code-check results to its own result file and reports when all
 * output is finished. The constructor opens one UlsResultWriter per capacity model that has a code
 * checker, writes the table header and starts a per-model counter at zero. Each UlsCodeCheckResult
 * for this run is written by its model's writer, and that model's counter goes up by one. When a
 * ProcessingCompletedMessageUls arrives, the node waits until the counters match the processed
 * totals. It then writes footers, disposes the writers and publishes a
 * BucklingResultOutputCompletedMessage.
 */
using System.Collections.Concurrent;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// A result node for writing the result to a sesam html file.
/// </summary>
public class BucklingCodeCheckResultOutputNode : AnalysisNetworkNode, IDisposable
{
    /// <summary>
    /// Only results whose RunId matches this value are written.
    /// </summary>
    private readonly string runId;
    private int numberOfConnections;
    private int numberOfCapacityModels;

    /// <summary>
    /// Keyed by capacity model id; only models with a code checker get an entry.
    /// </summary>
    private readonly Dictionary<int, UlsResultWriter> ulsResultWriters = [];
    /// <summary>
    /// Counts results received per capacity model id and is polled by CompleteOutput to decide when
    /// all results are in.
    /// </summary>
    private readonly ConcurrentDictionary<int, int> numberOfReceivedResultCases = new();
    /// <summary>
    /// Serializes the read-modify-write increment on the counter dictionary, which is not atomic
    /// through the indexer alone.
    /// </summary>
    private readonly object lockObject = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="BucklingCodeCheckResultOutputNode"/> class.
    /// </summary>
    /// <param name="ulsCheck"> UlsCheckData object containing all input data. </param>
    public BucklingCodeCheckResultOutputNode(BucklingCheckInput ulsCheck, string workingDirectory) : base(false)
    {
        DefineAction<UlsCodeCheckResult>(OutputCodeCheckResults);
        DefineAction<ProcessingCompletedMessageUls>(CompleteOutput);

        DefineOutput<BucklingResultOutputCompletedMessage>();

        runId = ulsCheck.RunId;
        var ulsFilePrefix = $"SesamCore_{runId}_";

        foreach (var capacityModel in ulsCheck.CapacityModels)
        {
            // The path is the working directory plus "SesamCore_{runId}_" and the sanitized model
            // name; no extension is added here.
            var resultFilePath = System.IO.Path.Combine(workingDirectory, ulsFilePrefix + UlsResultFormatter.ReplaceSpecialCharactersByUnderscore(capacityModel.Name));

            // Models without a code checker get no writer and are not counted in the connection or
            // model totals.
            if (ulsCheck.TryGetCodeChecker(capacityModel, out var codeChecker))
            {
                var resultWriter = new UlsResultWriter(codeChecker, ulsCheck.ResultOutputConfiguration, resultFilePath);
                resultWriter.WriteTableHeader(capacityModel.Name, UlsCapacityModelHelper.GetEntSGCMnStringRepresentation(capacityModel.Type));
                ulsResultWriters.Add(capacityModel.Id, resultWriter);

                // Starts this model's received-result counter at zero.
                if (!numberOfReceivedResultCases.TryAdd(capacityModel.Id, 0))
                {
                    throw new Exception("The same capacity model id was received twice.");
                }

                numberOfConnections += capacityModel.Connections.Count;
                numberOfCapacityModels++;
            }
        }
    }

    /// <summary>
    /// Disposes any writers still held and empties the map.
    /// </summary>
    public void Dispose()
    {
        foreach (var modelAndWriter in ulsResultWriters)
        {
            modelAndWriter.Value.Dispose();
        }
        ulsResultWriters.Clear();
    }

    private void CompleteOutput(ProcessingCompletedMessageUls ulsProcessingCompleted)
    {
        switch (ulsProcessingCompleted.ProcessingType)
        {
            case ProcessingTypeUls.ResultCases:
                // Waits until every model has received exactly the number of processed result
                // cases; for example, with 5 result cases and 2 models both counters must read 5.
                while (!numberOfReceivedResultCases.Values.All(v => v == ulsProcessingCompleted.NumberOfResultCasesProcessed))
                {
                    Thread.Sleep(10);
                }
                foreach (var resultWriter in ulsResultWriters.Values)
                {
                    resultWriter.WriteTableFooter();
                    resultWriter.Dispose();
                }
                // Blocks until publishing completes, so the handler does not return before the
                // completion message is sent.
                PublishAsync(new BucklingResultOutputCompletedMessage
                {
                    NumberOfResultCasesProcessed = ulsProcessingCompleted.NumberOfResultCasesProcessed,
                    NumberOfCapacityModelsProcessed = numberOfCapacityModels,
                }).GetAwaiter().GetResult();
                break;
            case ProcessingTypeUls.CapacityModels:
                // Here the sum over all models must equal the processed time steps; for example,
                // counters 3 and 4 satisfy a total of 7.
                while (numberOfReceivedResultCases.Values.Sum() != ulsProcessingCompleted.NumberOfTimeStepsProcessed)
                {
                    Thread.Sleep(10);
                }
                foreach (var resultWriter in ulsResultWriters.Values)
                {
                    resultWriter.WriteTableFooter();
                    resultWriter.Dispose();
                }
                PublishAsync(new BucklingResultOutputCompletedMessage
                {
                    NumberOfConnectionsProcessed = this.numberOfConnections,
                    NumberOfResultCasesProcessed = ulsProcessingCompleted.NumberOfResultCasesProcessed,
                    NumberOfCapacityModelsProcessed = numberOfCapacityModels,
                }).GetAwaiter().GetResult();
                break;
        }
    }

    private void OutputCodeCheckResults(UlsCodeCheckResult codeCheckResult)
    {
        if (codeCheckResult.RunId != this.runId)
        {
            return;
        }

        // Throws if the result names a capacity model that got no writer in the constructor.
        ulsResultWriters[codeCheckResult.CapacityModelId].WriteResult(codeCheckResult);

        lock (lockObject)
        {
            numberOfReceivedResultCases[codeCheckResult.CapacityModelId]++;
        }
    }
}
