/*
 * Writes one run's yield check results to CSV files in the working directory: stresses per result
 * case, usage factors per result case, and the largest usage factor found in each column. Result
 * cases may arrive in any order. ReceiveResult queues them and writes them only in the expected
 * sequence: the sorted requested load cases if any were given, otherwise consecutive ids after the
 * first case. Both IsReadyForWritingResults overloads report true only after
 * ReceiveResultCaseNamesMessage has run. Completion closes the files and publishes a summary only
 * once the last case has been written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Core.Messages;
using System.IO;
using System.Collections.Immutable;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// This analysis network node writes out the yield check results to a CSV-file.
    /// </summary>
    public class YieldResultWriter : AnalysisNetworkNode
    {
        /// <summary>
        /// Internal result case ids of the requested load cases, sorted ascending. The list stays
        /// empty when no load cases were given, and NextExpectedCase then falls back to consecutive
        /// ids.
        /// </summary>
        private readonly List<int> resultCasesToBeProcessed = new List<int>();
        private readonly List<int> resultCasesProcessed = new List<int>();

        /// <summary>
        /// Cases that arrive out of order wait here, keyed by result case id, until
        /// NextExpectedCase reaches them.
        /// </summary>
        private SortedDictionary<int, YieldStressResultCase> caseQueue = new();
        private readonly object writeLock = new object();
        private readonly string csvFilePathStresses;
        private readonly string csvFilePathCriteria;
        private readonly string csvFilePathMax;
        private readonly double thresholdUf;
        private readonly bool writeStresses;
        /// <summary>
        /// Id of the last written case. NextExpectedCase adds one to it once the requested list is
        /// used up or empty.
        /// </summary>
        private int previouslyProcessedCase;
        /// <summary>
        /// Position in resultCasesToBeProcessed of the next case to write.
        /// </summary>
        private int loadCaseIndex;
        /// <summary>
        /// Set once the first case with element results has created the writers and headers; that
        /// first case fixes the column layout for the whole run.
        /// </summary>
        private bool any;
        private CsvWriter? csvWriterStresses;
        private CsvWriter? csvWriterCheck;
        private CsvWriter? csvWriterMax;
        /// <summary>
        /// One slot per stress/criteria column, in header order. Each slot holds the result with
        /// the largest usage factor seen so far in that column.
        /// </summary>
        private List<ElementMaxResult> maxAllElements = new List<ElementMaxResult>();
        private struct ElementMaxResult
        {
            public int ElementNumber;
            public int ResultCaseId;
            public double TimeInstant;
            public double VonMises;
            public double Axial;
            public double UsageFactor;
            public string SetName;
            public double UsageFactorScaling;
            public double GammaM;

            public ElementMaxResult()
            {
                ElementNumber = 0;
                ResultCaseId = 0;
                TimeInstant = 0;
                VonMises = 0.0;
                Axial = 0.0;
                UsageFactor = 0.0;
                SetName = string.Empty;
                UsageFactorScaling = 0.0;
                GammaM = 0.0;
            }
        }

        /// <summary>
        /// Kept once received, so ReceiveResult can retry completion after each drain if cases were
        /// still outstanding when it arrived.
        /// </summary>
        private ResultCasesProcessingCompletedMessageYield? resultCasesProcessingCompletedMessageYield;
        private string runId;
        private bool resultCaseNamesSet = false;
        IEnumerable<StringOrNumber>? specifiedLoadCases;

        public YieldResultWriter(
            YieldCheckInput yieldCheckInput, string workingDirectory, ResultOutputConfiguration resultOutputConfiguration
        ): base(false)
        {
            runId = yieldCheckInput.RunId ?? "yield";
            DefineAction<YieldStressResultCase>(ReceiveResult,IsReadyForWritingResults);

            DefineAction<ResultCasesProcessingCompletedMessageYield>(CompleteYieldOutput, IsReadyForWritingResults);
            DefineAction<ResultCaseLookupMessage>(ReceiveResultCaseNamesMessage);
            csvFilePathStresses = Path.Combine(
                workingDirectory, "SesamCore_" + runId + "_yield_stresses.csv"
            );
            csvFilePathCriteria = Path.Combine(
                workingDirectory, "SesamCore_" + runId + "_yield_check.csv"
            );
            csvFilePathMax = Path.Combine(
                workingDirectory, "SesamCore_" + runId + "_yield_max.csv"
            );
            thresholdUf = resultOutputConfiguration.ResultOutputUfThreshold;
            // Stresses are written only when usage factors alone were not requested and the
            // threshold is finite. An infinite threshold also means the usage factor file is never
            // created.
            writeStresses = !resultOutputConfiguration.UsageFactorsOnly && resultOutputConfiguration.ResultOutputUfThreshold < double.PositiveInfinity;
            specifiedLoadCases = yieldCheckInput.LoadCasesExternal;
        }
        
        private bool IsReadyForWritingResults(ResultCasesProcessingCompletedMessageYield message)
        {
            return resultCaseNamesSet;
        }
        private bool IsReadyForWritingResults(YieldStressResultCase message)
        {
            return resultCaseNamesSet;
        }
        private void ReceiveResultCaseNamesMessage(ResultCaseLookupMessage message)
        {
            // Each requested external load case is mapped to its internal id through the lookup
            // message. Sorting makes NextExpectedCase walk the ids in ascending order, whatever
            // order they were given in.
            if (specifiedLoadCases != null && specifiedLoadCases.Any())
            {
                foreach (var resCase in specifiedLoadCases)
                {
                    resultCasesToBeProcessed.Add(ResultCaseLookupMessage.GetResultCaseIdInternal(resCase, message));
                }
                resultCasesToBeProcessed.Sort();
            }
            resultCaseNamesSet = true;
        }
        /// <summary>
        /// Receives a yield stress result case, queues it and writes the queued result cases to CSV in the expected order.
        /// </summary>
        /// <param name="receivedResultCase"></param>
        public void ReceiveResult(YieldStressResultCase receivedResultCase)
        {
            if (receivedResultCase.RunId != runId)
                return;

            lock (writeLock)
            {
                // The first case resets the sequence. With no requested list and a first case id
                // of 5, previouslyProcessedCase becomes 4, so 5 is expected next, then 6, then 7.
                if (receivedResultCase.IsFirstResultCase)
                {
                    previouslyProcessedCase = receivedResultCase.ResultCaseId - 1;
                    if (resultCasesToBeProcessed != null) loadCaseIndex = 0;
                }
                // SortedDictionary.Add throws if a case with the same result case id is already
                // waiting in the queue.
                caseQueue.Add(receivedResultCase.ResultCaseId, receivedResultCase);
                // Writes every case that is now next in sequence. Example with requested ids 3, 7
                // and 12: if 12 arrives first it waits; when 3 arrives it is written and 7 becomes
                // expected, and 12 is written only after 7.
                while (caseQueue.Remove(NextExpectedCase(), out var resultCase))
                {
                    previouslyProcessedCase = resultCase.ResultCaseId;
                    ++loadCaseIndex;
                    if (resultCase.ElementResults != null)
                    {
                        var sortedListOfResults = resultCase.ElementResults.OrderBy(r => r.ElementNumber).ToList();
                        // The first written case defines the columns: ResId, Time, then, for each
                        // element in ascending element number, one column per stress/criteria
                        // pair. Stress columns are labelled with the stress type and usage factor
                        // columns with u_y.
                        if (!any)
                        {
                            if (writeStresses) csvWriterStresses = new CsvWriter(csvFilePathStresses, CultureInfo.InvariantCulture,"E6");
                            if (thresholdUf < double.PositiveInfinity) csvWriterCheck = new CsvWriter(csvFilePathCriteria, CultureInfo.InvariantCulture, "E6");
                            List<string> headerNames1 = new List<string>(){"ResId","Time"};
                            List<string> headerNames2 = new List<string>(){"ResId","Time"};
                            foreach (var result in sortedListOfResults)
                            foreach (var pair in result.TheRelevantStress.Zip(result.CriteriaResults))
                            {
                                // One slot and one column are added per stress/criteria pair,
                                // matching the index WriteResultsForResultCase advances per pair.
                                maxAllElements.Add(default(ElementMaxResult));
                                headerNames1.Add($"{result.ElementNumber} ({Enum.Format(typeof(YieldStressType),result.StressType,"g")})");
                                headerNames2.Add($"{result.ElementNumber} (u_y)");
                            }
                            csvWriterStresses?.WriteHeader(headerNames1);
                            csvWriterCheck?.WriteHeader(headerNames2);
                            any = true;
                        }
                        WriteResultsForResultCase(sortedListOfResults,resultCase.ResultCaseId, resultCase.TimeInstant);
                    }
                    // Cases without element results are still recorded as processed and still
                    // advance the sequence.
                    resultCasesProcessed.Add(resultCase.ResultCaseId);
                }
                // Finally check if we stopped because the queue was empty and we are all done
                if (resultCasesProcessingCompletedMessageYield != null)
                {
                    // Monitor locks are re-entrant, so calling CompleteYieldOutput while this
                    // thread holds writeLock does not block.
                    CompleteYieldOutput(resultCasesProcessingCompletedMessageYield);
                }
            }
        }

        private void CompleteYieldOutput(ResultCasesProcessingCompletedMessageYield message)
        {
            lock (writeLock)
            {
                if (message.RunId != runId)
                    return;

                resultCasesProcessingCompletedMessageYield = message;
                // Finishing happens only when the last written case equals the run's last result
                // case id. Otherwise it is retried from ReceiveResult after later cases are
                // written.
                if (previouslyProcessedCase == message.LastResultCaseId)
                {
                    // The max file is created only if some case had element results. Its rows are
                    // sorted by usage factor, largest first.
                    if (maxAllElements.Count > 0)
                    {
                        List<string> headerNames3 = new List<string>()
                        {
                            "Element", "ResultCaseID", "Time", "VonMises", "Axial", "UsageFactor", "SetName", "GammaM", "UsageFactorScaling"
                        };
                        csvWriterMax = new CsvWriter(csvFilePathMax, CultureInfo.InvariantCulture, "E6");
                        csvWriterMax.WriteHeader(headerNames3);
                        maxAllElements.Sort((a, b) => b.UsageFactor.CompareTo(a.UsageFactor));
                        foreach (var maxResult in maxAllElements)
                        {
                            var result = maxResult;
                            List<string> outputList = new List<string>()
                            {
                                result.ElementNumber.ToString(), result.ResultCaseId.ToString(),
                                result.TimeInstant.ToString( CultureInfo.InvariantCulture), result.VonMises.ToString("E6",CultureInfo.InvariantCulture),
                                result.Axial.ToString("E6",CultureInfo.InvariantCulture), result.UsageFactor.ToString("E6",CultureInfo.InvariantCulture),
                                result.SetName, result.GammaM.ToString("E6",CultureInfo.InvariantCulture),
                                result.UsageFactorScaling.ToString("E6",CultureInfo.InvariantCulture)
                            };
                            // Data rows are written through WriteHeader from strings built above.
                            // The time uses default formatting; the other numbers use E6.
                            csvWriterMax.WriteHeader(outputList);
                        }
                    }
                    // All writers are disposed before the completion message is published; writers
                    // that were never created are skipped.
                    csvWriterMax?.Dispose();
                    csvWriterStresses?.Dispose();
                    csvWriterCheck?.Dispose();
                    // The summary pairs each column's element number with its largest usage
                    // factor, in the sorted order. It also lists every processed result case id in
                    // the order written.
                    PublishAsync(new YieldResultOutputCompletedMessage()
                    {
                        RunId = runId,
                        MaxElementYieldResults = maxAllElements.Select(r => (r.ElementNumber, r.UsageFactor)).ToList(),
                        ResultCasesProcessed = resultCasesProcessed
                    }).GetAwaiter().GetResult();
                }
                
            }
        }

        private int NextExpectedCase()
        {
            if (resultCasesToBeProcessed != null && loadCaseIndex < resultCasesToBeProcessed.Count)
                return resultCasesToBeProcessed[loadCaseIndex];
            else
                return previouslyProcessedCase + 1;
        }
        
        /// <summary>
        /// Builds one stress row and one usage-factor row, each starting with the result case id
        /// and time, and updates the column maxima by position idx. The positions line up only when
        /// this case has the same elements and pair counts as the first written case.
        /// </summary>
        private void WriteResultsForResultCase (List<YieldStressElementResult> sortedListOfResults, int resultCaseId, double timeInstant)
        {
            List<double> values = new List<double>();
            List<double> values2 = new List<double>();
            values.Add(resultCaseId);
            values.Add(timeInstant);
            values2.Add(resultCaseId);
            values2.Add(timeInstant);
            bool anyElementExceedingThreshold = false;
            int idx = 0;
            foreach (var yieldElementResult in sortedListOfResults)
            {
                bool isVonMises = yieldElementResult.StressType == YieldStressType.VonMises;
                bool isAxial = yieldElementResult.StressType == YieldStressType.Axial;
                foreach (var stressAndCheckResult in yieldElementResult.TheRelevantStress.Zip(yieldElementResult.CriteriaResults))
                {
                    // Strict greater-than keeps the earliest case on ties. Slots start with a
                    // usage factor of zero, so a column whose usage factors never exceed zero
                    // keeps its default entry.
                    if (stressAndCheckResult.Second.Utilization.UsageFactor > maxAllElements[idx].UsageFactor)
                        maxAllElements[idx] = new ElementMaxResult
                        {
                            ElementNumber = yieldElementResult.ElementNumber,
                            ResultCaseId = resultCaseId,
                            TimeInstant = timeInstant,
                            VonMises = isVonMises ? stressAndCheckResult.First : 0,
                            Axial = isAxial ? stressAndCheckResult.First : 0,
                            UsageFactor = stressAndCheckResult.Second.Utilization.UsageFactor,
                            SetName = yieldElementResult.SetName,
                            GammaM = yieldElementResult.GammaM,
                            UsageFactorScaling = yieldElementResult.UsageFactorScaling
                        };
                    idx++;
                    values.Add(stressAndCheckResult.First); //Stress
                    values2.Add(stressAndCheckResult.Second.Utilization.UsageFactor);
                    // Example: with a threshold of 0.8 and usage factors 0.5 and 0.9, both full
                    // rows are written. With 0.5 and 0.7 neither row is written, but the maxima
                    // are still updated.
                    if (stressAndCheckResult.Second.Utilization.UsageFactor > thresholdUf)
                        anyElementExceedingThreshold = true;
                }
            }

            if (anyElementExceedingThreshold)
            {
                csvWriterStresses?.WriteRow(values);
                csvWriterCheck?.WriteRow(values2);
            }
        }
    }
}
