/*
 * Builds sorted collections of DetailedResultsTableRow, one row per result that matches a
 * wave/wind combination, from either an ULS results row or a fatigue damage row. Each
 * GenerateResultsTable overload first pairs the incoming results with combinations by matching
 * RunId or LoadCase against UniqueId. It then queues one Task.Run per match, which calls
 * GetDetailedResultsTableRow and adds the row to a ConcurrentBag. After Task.WhenAll, the bag is
 * sorted by LoadCaseName. GetDetailedResultsTableRow picks fatigue or ULS values depending on
 * whether a runs list is passed, and TextOrDefault puts "N/A" in place of empty text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    /// <summary>
    /// Utility class to generate table row of results - either detailed or ULS table of presenters
    /// </summary>
    public static class GenerateResults
    {
        /// <summary>
        /// ULS overload: returns one row per entry in ulsRow.AllResults whose RunId equals some
        /// combination's UniqueId. A null ulsRow or null AllResults gives an empty collection.
        /// </summary>
        public static async Task<ObservableCollection<DetailedResultsTableRow>> GenerateResultsTable(
            UlsResultsTableRow ulsRow,
            List<SesamWindExtensionSetUpWaveWindCombination> modelWaveWindCombinations,
            SesamWindExtensionSetUp model = null)
        {
            try
            {
                // update Load cases
                var combinationsAndDamages = new ConcurrentDictionary<string, Tuple<UlsResultsSingleResult, SesamWindExtensionSetUpWaveWindCombination>>();
                // Builds a map keyed by combination UniqueId, pointing to the first ULS result
                // with that RunId. If two combinations share a UniqueId, TryAdd keeps whichever
                // thread adds first, so which combination is kept is not fixed.
                Parallel.ForEach(modelWaveWindCombinations, combination =>
                {
                    // Only the first matching result is stored here. The loop below still walks
                    // every result, so two results with RunId "A" both get rows built from
                    // combination A's settings.
                    var damage = ulsRow?.AllResults?.FirstOrDefault(x => x.RunId == combination.UniqueId);
                    if (damage != null)
                    {
                        combinationsAndDamages.TryAdd(combination.UniqueId, Tuple.Create(damage, combination));
                    }
                });

                var taskArray = new List<Task>();
                var resultsTable = new ConcurrentBag<DetailedResultsTableRow>();
                if (ulsRow != null)
                {
                    if (ulsRow.AllResults != null)
                    {
                        foreach (var ulsResult in ulsRow.AllResults)
                        {
                            // Each task captures its own ulsResult, because the foreach variable
                            // is fresh on each iteration.
                            taskArray.Add(Task.Run(() =>
                            {
                                // A result whose RunId matched no combination is skipped.
                                combinationsAndDamages.TryGetValue(ulsResult.RunId, out var match);
                                var thisCombination = match?.Item2;
                                if (thisCombination != null)
                                {
                                    // Passing null for runsList makes GetDetailedResultsTableRow
                                    // take its ULS branch.
                                    resultsTable.Add(GetDetailedResultsTableRow(thisCombination, null, ulsRow, ulsResult, model));
                                }
                            }));
                        }
                    }
                }

                await Task.WhenAll(taskArray);
                // The bag's enumeration order is not fixed, so rows that share a LoadCaseName can
                // come out in any order relative to each other.
                return new ObservableCollection<DetailedResultsTableRow>(resultsTable.ToList().OrderBy(tableRow => tableRow.LoadCaseName));
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Fatigue overload: gives one row per distinct LoadCase in row.Damages that matches a
        /// combination UniqueId. A null row or null Damages is logged to the console and yields an
        /// empty collection.
        /// </summary>
        public static async Task<ObservableCollection<DetailedResultsTableRow>> GenerateResultsTable(DamageResultsTableRow row, List<SesamWindExtensionSetUpWaveWindCombination> modelWaveWindCombinations)
        {
            string location = "FLS Case.  GenerateResultsTable";
            try
            {
                // update Load cases  
                var taskArray = new List<Task>();
                ConcurrentBag<DetailedResultsTableRow> resultsTable = new ConcurrentBag<DetailedResultsTableRow>();
                // Tracks load cases already turned into rows. A load case is added only after it
                // matches a combination, so an unmatched load case is scanned again at each of its
                // entries and still produces no row.
                List<string> loadCasesDone = new List<string>();
                if (row != null)
                {
                    if (row.Damages != null)
                    {
                        foreach (var damage in row.Damages)
                        {
                            // List.Contains is a linear search over the load cases handled so far.
                            if (!loadCasesDone.Contains(damage.LoadCase))//this loop was taking really long time, check if a load case has been iterated already, if yes then skip
                            {
                                List<double> runsList = new List<double>();
                                // Collects every damage entry for this load case, including
                                // entries later in the list, so the first time a load case is
                                // seen, all of its runs are handled at once.
                                var thisLoadCaseDamages = row.Damages.Where(x => x.LoadCase.Equals(damage.LoadCase)).ToList();
                                var maxRun = thisLoadCaseDamages.Max(x => x.Run);
                                // Walks run numbers from 0 to the highest run, so runsList is in
                                // ascending run order. Missing runs are skipped, and runs below 0
                                // are never reached. For example, runs {2, 0, 2, 5} give
                                // [Scaled(0), Scaled of the first run 2, Scaled(5)].
                                for (int run = 0; run <= maxRun; run++)
                                {
                                    if (thisLoadCaseDamages.Any(x => x.Run.Equals(run)))
                                    {
                                        // When the same run number appears more than once, only
                                        // its first entry's Scaled value is used.
                                        var thisRun = thisLoadCaseDamages.First(x => x.Run.Equals(run));
                                        runsList.Add(thisRun.Scaled);
                                    }
                                }
                                // A null combination list gives null here, so no row is produced
                                // for this load case.
                                var thisCombination = modelWaveWindCombinations?.FirstOrDefault(x => x.UniqueId.Equals(damage.LoadCase));
                                if (thisCombination != null)
                                {
                                    // runsList is declared inside the loop, so each task captures
                                    // its own list and does not share one.
                                    taskArray.Add(Task.Run(() =>
                                    { 
                                        // A non-null runsList selects the fatigue branch, where
                                        // DamageData is the sum of the runs.
                                        resultsTable.Add(GetDetailedResultsTableRow(thisCombination, runsList));
                                    }));
                                    loadCasesDone.Add(damage.LoadCase);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Logs the identifying fields of the row, with "null" in place of missing
                        // text, so the empty result can be traced.
                        Console.WriteLine($"row.Damages is null in LoadCaseName {(row.LoadCaseName ?? "null")}, LoadCaseId {(row.LoadCaseId ?? "null")}, ElementName {(row.ElementName ?? "null")}, JointName {(row.JointName ?? "null")}, SideDescription {(row.SideDescription ?? "null")}, HotspotNr {row.HotspotNr} in {location}");
                    }
                }
                else 
                {
                    Console.WriteLine("Row is null in " + location);
                }
                // Waits for every queued row builder before the bag is read and sorted.
                await Task.WhenAll(taskArray);
                return new ObservableCollection<DetailedResultsTableRow>(resultsTable.ToList().OrderBy(tableRow => tableRow.LoadCaseName));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies a combination's settings into a display row. With a non-null runsList (fatigue),
        /// the load factors come from the combination and DamageData is the sum of runsList; for
        /// example, [0.1, 0.2, 0.05] gives 0.35. With a null runsList (ULS), the load factors come
        /// from ulsResult and DamageData is its UtilizationFactor, or 0 when ulsResult is null.
        /// </summary>
        private static DetailedResultsTableRow GetDetailedResultsTableRow(SesamWindExtensionSetUpWaveWindCombination dlc, List<double> runsList, UlsResultsTableRow ulsRow = null, UlsResultsSingleResult ulsResult = null, SesamWindExtensionSetUp model = null)
        {
            // Exact, case-sensitive match, so "True" or null gives false; it behaves like
            // IsStringTrue.
            bool IsTrue(string data)
            {
                return data == "true";
            }
            // Text fields go through TextOrDefault, so null or empty values show as "N/A".
            // ULS-only fields end up null or 0 when ulsRow or ulsResult is null, as on the fatigue
            // path.
            var tableRow = new DetailedResultsTableRow
            {
                ResultInputFile = TextOrDefault(dlc.ResultInputFile),
                LoadCaseName = TextOrDefault(dlc.Name),
                LoadCaseId = TextOrDefault(dlc.UniqueId),
                YawError = dlc.YawError,
                WaterDepthDifference = dlc.WaterDepthDifference,
                SeaStateDescription = TextOrDefault(dlc.SeaStateDescription),
                SeaStateFileNumber = dlc.SeaStateFileNumber,
                WindSpeed = dlc.WindSpeed,
                WindDirection = dlc.WindDirection,
                MainWaveDirectionEnabled = dlc.MainWaveDirectionEnabled,
                MainWaveDirection2Enabled = dlc.MainWaveDirection2Enabled,
                WaveHeight = TextOrDefault(dlc.WaveHeight),
                WaveHeight2 = TextOrDefault(dlc.WaveHeight2),
                WaveHeightEnabled = dlc.WaveHeightEnabled,
                WaveHeight2Enabled = dlc.WaveHeight2Enabled,
                ZeroCrossingPeriod = dlc.ZeroCrossingPeriod,
                ZeroCrossingPeriod2 = dlc.ZeroCrossingPeriod2,
                WavePeriodEnabled = dlc.WavePeriodEnabled,
                WavePeriod2Enabled = dlc.WavePeriod2Enabled,
                WaveSpectrum = dlc.WaveSpectrum,
                WaveSpectrum2 = dlc.WaveSpectrum2,
                SpectrumEnabled = dlc.SpectrumEnabled,
                Spectrum2Enabled = dlc.Spectrum2Enabled,
                Spectrum2TextColor = dlc.Spectrum2TextColor,
                Gamma = TextOrDefault(dlc.Gamma),
                Gamma2 = TextOrDefault(dlc.Gamma2),
                PeakShapeEnabled = dlc.PeakShapeEnabled,
                PeakShape2Enabled = dlc.PeakShape2Enabled,
                WaveSeed = dlc.WaveSeed,
                WaveSeed2 = dlc.WaveSeed2,
                SeedEnabled = dlc.SeedEnabled,
                Seed2Enabled = dlc.Seed2Enabled,
                WavePeakTime = dlc.WavePeakTime,
                WavePeakHeight = dlc.WavePeakHeight,
                WavePeakPeriod = dlc.WavePeakPeriod,
                MainWaveDirection = dlc.MainWaveDirection,
                MainWaveDirection2 = dlc.MainWaveDirection2,
                CurrentId = dlc.CurrentId,
                ConstrainedWaveTimeEnabled = IsTrue(dlc.ConstrainedWaveTimeEnabled),
                ConstrainedWaveHeightEnabled = IsTrue(dlc.ConstrainedWaveHeightEnabled),
                ConstrainedWavePeriodEnabled = IsTrue(dlc.ConstrainedWavePeriodEnabled),
                CurrentIdEnabled = IsTrue(dlc.CurrentIdEnabled),
                SeismicAccelerationInputFile = dlc.SeismicAccelerationInputFile,
                SeismicDisplacementInputFile = dlc.SeismicDisplacementInputFile,
                WindInputFile = TextOrDefault(dlc.WindInputFile),
                InterfaceDisplacementFile = TextOrDefault(dlc.InterfaceDisplacementFile),
                InterfaceDisplacementRotation = dlc.InterfaceDisplacementRotation,
                WindDataRotation = dlc.WindDataRotation,

                LoadFactorEnvironment = runsList != null ? dlc.LoadFactorEnvironment : ulsResult?.LoadFactorEnvironment ?? 0 ,
                LoadFactorGravity = runsList != null ? dlc.LoadFactorGravity : ulsResult?.LoadFactorGravity.ToString(CultureInfo.InvariantCulture),
                LoadFactorBuoyancy = runsList != null ? dlc.LoadFactorBuoyancy : ulsResult?.LoadFactorBuoyancy.ToString(CultureInfo.InvariantCulture),

                SeastatsSimulationLength = dlc.SeastatsSimulationLength,
                OffsetTime = dlc.OffsetTime,
                FatigueStopTime = dlc.FatigueStopTime,
                NumberOfOccurrences = dlc.NumberofOccurrences,

                DamageData = runsList != null ? runsList.Sum() : ulsResult?.UtilizationFactor ?? 0,
                DamageDataRuns = runsList,

                //for ULS
                Member = ulsRow?.Member,
                Position = ulsResult?.Position,
                SectionName = ulsResult?.SectionName,
                Joint = ulsRow?.Joint,
                Brace = ulsResult?.Brace,
                Chord = ulsResult?.Chord,
                TimeStep = ulsResult?.LoadCase ?? 0,
                Outcome = ulsResult?.Outcome,
                Run = ulsResult?.Run ?? 0,
                PostProcessingFileName = ulsResult?.PostProcessingFileName ?? Helpers.GetPostProcessingFileName( ulsResult?.Run ?? 0, model?.ProjectSettings?.CodeCheckWithSesamCore ?? false )
            };
            return tableRow;
        }

        #region Internal Methods

        /// <summary>
        /// Description: Replaces the specified data with a default value if the data is null or empty.
        /// </summary>
        /// <param name="data">The string data to be checked.</param>
        /// <param name="defaultValue">The default value to use if the data is null or empty. Default is "N/A".</param>
        /// <returns>The original data if it's not null or empty, otherwise the default value.</returns>
        internal static string TextOrDefault(string data, string defaultValue = "N/A")
        {
            // Only null or "" are replaced; whitespace-only text such as "  " is returned
            // unchanged.
            return string.IsNullOrEmpty(data) ? defaultValue : data;
        }

        /// <summary>
        /// Description: Checks if the provided data string is equal to "true".
        /// </summary>
        /// <param name="data">The string data to be checked.</param>
        /// <returns>True if the data is "true", otherwise false.</returns>
        internal static bool IsStringTrue(string data)
        {
            // Case-sensitive and exact: "True", " true" and null all return false.
            return data == "true";
        }

        #endregion
    }
}
