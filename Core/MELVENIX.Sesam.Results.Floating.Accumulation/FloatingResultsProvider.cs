/*
 * Reads per-load-case fatigue results from result files in parallel and sums them into accumulated
 * damage per checkpoint and plate side. The read step runs each load case on the thread pool, with
 * a semaphore that caps how many reads run at once. A failing read becomes a warning and an empty
 * result, so the other load cases still complete. Accumulation keeps only selected load cases and
 * groups them by checkpoint id. Damage is summed across load cases, the load case with the largest
 * single damage is recorded as the worst, and the output is sorted so the highest damage comes
 * first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Results.Floating.Helpers;
using MELVENIX.Sesam.Results.Floating.Reading;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using SesamFatigueCheckPointSide = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueCheckPointSide;

namespace MELVENIX.Sesam.Results.Floating.Accumulation
{
    public class FloatingResultsProvider : IFloatingResultsProvider
    {
        /// <summary>
        /// Acts as a floor as well as a default: the constructor never lets the degree drop below
        /// this value.
        /// </summary>
        private const int DefaultConcurrencyDegree = 2;
        private readonly int concurrencyDegree;
        /// <summary>
        /// Optional; when it is null, progress reporting is skipped. Otherwise it is reported once
        /// per load case, whether the read succeeded or failed.
        /// </summary>
        private readonly IProgress<bool> resultsReadingProgress;

        public FloatingResultsProvider(IProgress<bool> resultsReadingProgress = null,
            int? concurrencyDegree = null)
        {
            this.resultsReadingProgress = resultsReadingProgress;
            // For example, passing 1 gives 2, passing 16 gives 16, and passing null on an 8-core
            // machine gives 8.
            this.concurrencyDegree =
                Math.Max(DefaultConcurrencyDegree, concurrencyDegree ?? Environment.ProcessorCount);
        }

        private static void CheckLicense<TLoadCase>(IResultsAccumulationInput<TLoadCase> input) where TLoadCase : ILoadCase
        {
            // Validation runs when the load case list is null or empty, or when the last load
            // case's name differs, ignoring case, from the fixed name in this test.
            if (input.LoadCases == null || !input.LoadCases.Any() ||
                !input.LoadCases.Last().Name.Equals("TESTDLC", StringComparison.InvariantCultureIgnoreCase))
            {
                LicenseChecker.ValidateFlsAccumulationLicense();
            }
        }

        public async Task<(List<IAccumulatedResults<TLoadCase>> accumulatedResults, List<string> warnings)> GetAccumulatedResultsAsync<TLoadCase>(
            IResultsAccumulationInput<TLoadCase> input) where TLoadCase : ILoadCase
        {
            CheckLicense(input);

            // The warnings come from load cases whose files failed to read; accumulation still
            // runs on whatever was read successfully.
            var (fatigueResultsFromAllFiles, errorMessages) = await ReadFatigueResultsFromFilesAsync(input);

            var accumulatedResults =
                await AccumulateResultsAsync(fatigueResultsFromAllFiles, input.FloatingFlsReportType);

            return (accumulatedResults, errorMessages);
        }

        public async Task<(List<IFatigueResult<TLoadCase>> fatigueResults, List<IAccumulatedResults<TLoadCase>> accumulatedResults, List<string> warnings)>
            GetCompleteResultsAsync<TLoadCase>(
            IResultsAccumulationInput<TLoadCase> input) where TLoadCase : ILoadCase
        {
            CheckLicense(input);

            var (fatigueResultsFromAllFiles, errorMessages) = await ReadFatigueResultsFromFilesAsync(input);

            var accumulatedResults =
                await AccumulateResultsAsync(fatigueResultsFromAllFiles, input.FloatingFlsReportType);

            // Returns the raw per-load-case results alongside the sums, so callers can show both
            // without reading the files twice.
            return (fatigueResultsFromAllFiles, accumulatedResults, errorMessages);
        }

        public async Task<(List<IFatigueResult<TLoadCase>> fatigueResults, List<string> warnings)>
            ReadFatigueResultsFromFilesAsync<TLoadCase>(IResultsAccumulationInput<TLoadCase> input)
            where TLoadCase : ILoadCase
        {
            CheckLicense(input);

            SifScreeningModelJson? capacityModel = null;

            // Only element screening needs the capacity model; hot-spot reports read the result
            // files alone.
            if (input.FloatingFlsReportType == FloatingFlsReportType.ElementScreening)
            {
                // Read capacity model
                if (!File.Exists(input.CapacityFilePath))
                {
                    // A missing capacity file stops the whole read before any load case is
                    // touched, returning no results and a single message.
                    return (new(), new() { "Failed to read capacity model." });
                }

                var capacityModelJsonString = await File.ReadAllTextAsync(input.CapacityFilePath).ConfigureAwait(false);
                capacityModel = JsonSerializer.Deserialize<SifScreeningModelJson>(capacityModelJsonString);
            }

            // Read all results
            var errorMessages = new ConcurrentBag<string>();

            // Every read task starts immediately, but only this many can pass the semaphore and
            // read a file at the same time.
            SemaphoreSlim semaphore = new SemaphoreSlim(concurrencyDegree);

            // The wait happens before the try block, so the finally block releases only a slot
            // that was actually acquired.
            Task<List<IFatigueResult<TLoadCase>>> Read(TLoadCase loadCase) => Task.Run(async () =>
            {
                await semaphore.WaitAsync();
                try
                {
                    // Read
                    var occurrenceFactor = OccurenceFactorCalculator.CalculateOccurrenceFactor(loadCase, input);
                    // capacityModel is assigned above whenever the report type is
                    // ElementScreening, which is the only case that takes this branch.
                    return input.FloatingFlsReportType == FloatingFlsReportType.ElementScreening
                        ? ReadScreeningResults(capacityModel!, loadCase, occurrenceFactor)
                        : ReadHotSpotResults(loadCase, occurrenceFactor);
                }
                catch (Exception ex)
                {
                    errorMessages.Add(
                        $"Failed to read results: '{loadCase.ResultsFilePath}', load case name: '{loadCase.Name}'. '{ex.Message}'");
                    // An empty list keeps the flattened output valid: the failed load case simply
                    // contributes no checkpoints.
                    return [];
                }
                finally
                {
                    // Reporting in finally means a progress counter reaches the load case count
                    // even when some reads throw.
                    resultsReadingProgress?.Report(true);
                    semaphore.Release();
                }
            });


            // Task.WhenAll returns results in the order of input.LoadCases, so the flattened list
            // keeps load case order no matter which read finishes first.
            var resultsList = await Task.WhenAll(input.LoadCases.Select(Read).ToList());

            var allFatigueResults = resultsList.SelectMany(x => x).ToList();

            return (allFatigueResults, errorMessages.ToList());
        }

        /// <summary>
        /// Maps each checkpoint entry of a screening result file to a FatigueResult that carries
        /// only the normal upper and lower damage. The parallel fields keep their defaults.
        /// </summary>
        private static List<IFatigueResult<TLoadCase>> ReadScreeningResults<TLoadCase>(SifScreeningModelJson capacityModel,
            TLoadCase loadCase, double loadCaseOccurrenceFactor) where TLoadCase : ILoadCase
        {
            FileInfo sifFile = new FileInfo(loadCase.ResultsFilePath);
            string sestraResultDirectory = Path.GetDirectoryName(loadCase.ResultsFilePath)!;

            var screeningReader = FatigueResultAdministratorFactory.Create(sifFile, capacityModel,
                sestraResultDirectory, sestraResultDirectory);

            var results = screeningReader.ReadResults(loadCaseOccurrenceFactor).Select(r =>
            {
                // Each file is expected to hold one load case with one stress component, so index
                // 0 at both levels is the whole result.
                var mostDamagingElementDamage =
                    // Note: Only one loadcase and one stress component in sif batch
                    r.Value.FatigueLimitStateResults[0] // first LC
                        .Damage[0]; // first stress component

                var res = new FatigueResult<TLoadCase>
                {
                    LoadCaseData = loadCase,
                    CheckPoint = r.Value.Checkpoint,
                    FatigueData = new FatigueData
                    {
                        MaxDamageNormalUpper = mostDamagingElementDamage.DamageUpper,
                        MaxDamageNormalLower = mostDamagingElementDamage.DamageLower,
                    }
                };
                return res;
            });

            return new List<IFatigueResult<TLoadCase>>(results.ToList());
        }

        /// <summary>
        /// Maps the hot-spot reader's output for one load case to FatigueResults. Unlike screening,
        /// it copies the parallel and side damages too.
        /// </summary>
        private static List<IFatigueResult<TLoadCase>> ReadHotSpotResults<TLoadCase>(TLoadCase loadCase, double occurrenceFactor) where TLoadCase : ILoadCase
        {
            FileInfo sifFile = new FileInfo(loadCase.ResultsFilePath);
            string sestraResultDirectory = Path.GetDirectoryName(loadCase.ResultsFilePath)!;

            var hotSpotResultAdministrator = FatigueResultAdministratorFactory.Create(sifFile, sestraResultDirectory, sestraResultDirectory);

            var resultsWithCheckpoints = hotSpotResultAdministrator.ReadResults(occurrenceFactor).Select(r =>
            {
                var mostDamagingElementDamage =
                    // Note: Only one loadcase and one stress component in sif batch
                    r.Value.FatigueLimitStateResults[0] // first LC
                        .Damage.First(); // first stress component

                var res = new FatigueResult<TLoadCase>
                {
                    LoadCaseData = loadCase,
                    CheckPoint = r.Value.Checkpoint,
                    FatigueData = new FatigueData
                    {
                        MaxDamageNormalUpper = mostDamagingElementDamage.MaxDamageNormalUpper,
                        MaxDamageNormalLower = mostDamagingElementDamage.MaxDamageNormalLower,
                        MaxDamageParallelUpper = mostDamagingElementDamage.MaxDamageParallelUpper,
                        MaxDamageParallelLower = mostDamagingElementDamage.MaxDamageParallelLower,
                        SideDamageNormal = mostDamagingElementDamage.SideDamageNormal,
                        SideDamageParallel = mostDamagingElementDamage.SideDamageParallel
                    }
                };
                return res;
            });

            return new List<IFatigueResult<TLoadCase>>(resultsWithCheckpoints.ToList());
        }

        /// <summary>
        /// Sorting runs after accumulation on a thread-pool task, so the highest-damage entry ends
        /// up first in the list.
        /// </summary>
        public Task<List<IAccumulatedResults<TLoadCase>>> AccumulateResultsAsync<TLoadCase>(
            IEnumerable<IFatigueResult<TLoadCase>> allFatigueResults,
            FloatingFlsReportType floatingFlsReportType) where TLoadCase : ILoadCase =>
            Task.Run(() =>
            {
                var accumulatedResults = AccumulateResults(allFatigueResults, floatingFlsReportType);
                //Sort
                accumulatedResults.Sort((a, b) => b.Fatigue.Damage.CompareTo(a.Fatigue.Damage));
                return accumulatedResults;
            });

        /// <summary>
        /// Null input yields an empty list, because the grouping becomes null and each ForEach is
        /// skipped. The exception is an unknown report type, which still throws in the default
        /// branch.
        /// </summary>
        internal static List<IAccumulatedResults<TLoadCase>> AccumulateResults<TLoadCase>(
            IEnumerable<IFatigueResult<TLoadCase>>? allFatigueResults,
            FloatingFlsReportType floatingFlsReportType) where TLoadCase : ILoadCase
        {
            // Only selected load cases are accumulated (ILoadCase.IsSelected).
            var fatigueResultEachCheckpoint =
                allFatigueResults?.Where(model => model.LoadCaseData.IsSelected).GroupBy(model => model.CheckPoint.Id).Select(g => g.ToList()).ToList();

            List<IAccumulatedResults<TLoadCase>> normalReport = new();
            switch (floatingFlsReportType)
            {
                case FloatingFlsReportType.HotSpotMultiDirectional:
                    // Each group holds every selected load case's result for one checkpoint and
                    // yields two to four entries: normal upper, optionally normal lower, parallel
                    // upper, and optionally parallel lower.
                    fatigueResultEachCheckpoint?.ForEach(groupedResult =>
                    {
                        // A lower damage of -1 marks a one-sided checkpoint. Only the group's
                        // first result is tested, so every load case in the group is assumed to
                        // share that layout.
                        var onlyUpperNomral = MathHelper.NearlyEqual(groupedResult.First()
                            .FatigueData.MaxDamageNormalLower, -1);
                        var normalUpperSide =
                            onlyUpperNomral ? SesamFatigueCheckPointSide.Top : SesamFatigueCheckPointSide.Upper;
                        // Damages from the load cases add up. For example, upper damages of 0.1,
                        // 0.3 and 0.2 give an accumulated 0.6.
                        var normalUpperDamage = groupedResult.Select(i => i.FatigueData.MaxDamageNormalUpper).Sum();
                        // The result with the largest single damage (0.3 in that example) supplies
                        // the worst load case. Because OrderByDescending is stable, ties keep the
                        // first result in load case order.
                        var normalUpperModel = groupedResult.Select(v => v).OrderByDescending(o =>
                            o.FatigueData.MaxDamageNormalUpper).First();

                        normalReport.Add(GetAggregatedResultModel(normalUpperModel, normalUpperDamage,
                            normalUpperSide, DamageType.Perpendicular));

                        if (!onlyUpperNomral)
                        {
                            var normalLowerDamage = groupedResult.Select(i => i.FatigueData.MaxDamageNormalLower)
                                .Sum();
                            var normalLowerModel = groupedResult.Select(v => v).OrderByDescending(o =>
                                o.FatigueData.MaxDamageNormalLower).First();

                            normalReport.Add(GetAggregatedResultModel(normalLowerModel, normalLowerDamage,
                                SesamFatigueCheckPointSide.Bottom, DamageType.Perpendicular));
                        }

                        // The parallel values must be present here: calling .Value on a null
                        // nullable throws InvalidOperationException, which escapes this method.
                        var onlyUpperParallel =
                            MathHelper.NearlyEqual(groupedResult.First().FatigueData.MaxDamageParallelLower!.Value, -1);
                        // The side variable is reused for the parallel direction, so its value
                        // depends only on whether the parallel lower damage is -1.
                        normalUpperSide =
                            onlyUpperParallel ? SesamFatigueCheckPointSide.Top : SesamFatigueCheckPointSide.Upper;
                        var tangentialUpperDamage = groupedResult
                            .Select(i => i.FatigueData.MaxDamageParallelUpper!.Value)
                            .Sum();
                        var tangentialUpperModel = groupedResult.Select(v => v).OrderByDescending(o =>
                            o.FatigueData.MaxDamageParallelUpper).First();

                        normalReport.Add(GetAggregatedResultModel(tangentialUpperModel, tangentialUpperDamage,
                            normalUpperSide, DamageType.Parallel));

                        if (!onlyUpperParallel)
                        {
                            var tangentialLowerDamage = groupedResult
                                .Select(i => i.FatigueData.MaxDamageParallelLower!.Value).Sum();
                            var tangentialLowerModel = groupedResult.Select(v => v).OrderByDescending(o =>
                                o.FatigueData.MaxDamageParallelLower).First();

                            normalReport.Add(GetAggregatedResultModel(tangentialLowerModel, tangentialLowerDamage,
                                SesamFatigueCheckPointSide.Bottom, DamageType.Parallel));
                        }
                    });
                    break;

                case FloatingFlsReportType.ElementScreening:
                // Screening and plate reports share this path. They accumulate only normal damage
                // and leave the dominating damage type null.
                case FloatingFlsReportType.HotSpotPlate:
                    fatigueResultEachCheckpoint?.ForEach(l =>
                    {
                        // The same -1 marker logic applies: a one-sided checkpoint gets a single
                        // Top entry, while a two-sided one gets an Upper and a Bottom entry.
                        var onlyUpper =
                            MathHelper.NearlyEqual(l.First().FatigueData.MaxDamageNormalLower, -1);
                        var upperDamage = l.Select(i => i.FatigueData.MaxDamageNormalUpper).Sum();
                        var upperModel = l.Select(v => v).OrderByDescending(o => o.FatigueData.MaxDamageNormalUpper)
                            .First();
                        var normalUpperSide =
                            onlyUpper ? SesamFatigueCheckPointSide.Top : SesamFatigueCheckPointSide.Upper;

                        normalReport.Add(GetAggregatedResultModel(upperModel, upperDamage, normalUpperSide));

                        if (!onlyUpper)
                        {
                            var lowerDamage = l.Select(i => i.FatigueData.MaxDamageNormalLower).Sum();
                            var lowerModel = l.Select(v => v).OrderByDescending(o => o.FatigueData.MaxDamageNormalLower)
                                .First();

                            normalReport.Add(GetAggregatedResultModel(lowerModel, lowerDamage,
                                SesamFatigueCheckPointSide.Bottom));
                        }
                    });
                    break;

                default:
                    // Any other report type has no accumulation rule, so it fails here instead of
                    // returning an empty report.
                    throw new ArgumentOutOfRangeException(nameof(floatingFlsReportType), floatingFlsReportType, null);
            }

            return normalReport;
        }


        /// <summary>
        /// Builds one accumulated entry from the summed damage and the result chosen as worst. The
        /// side is stored as the display name returned by CheckpointSideHelper.
        /// </summary>
        private static AccumulatedResults<TLoadCase> GetAggregatedResultModel<TLoadCase>(IFatigueResult<TLoadCase> model,
            double damage, SesamFatigueCheckPointSide side, DamageType? dominatingType = null)
            where TLoadCase : ILoadCase
        {
            return new AccumulatedResults<TLoadCase>()
            {
                WorstLoadCase = model.LoadCaseData,
                CheckPoint = model.CheckPoint,
                Fatigue = new AccumulatedFatigueData()
                {
                    Damage = damage,
                    PlateSide = CheckpointSideHelper.GetFatigueCheckPointSideName(side),
                    DominatingDamageType = dominatingType
                }
            };
        }
    }
}
