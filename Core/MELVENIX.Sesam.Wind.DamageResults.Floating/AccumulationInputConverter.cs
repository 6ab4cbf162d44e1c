/*
 * Builds a floating fatigue results-accumulation input from a wind project model. Each wave-wind
 * combination becomes a load case carrying its selection flag, time window, occurrence count,
 * simulation length from the project settings, and a result file path from the caller's delegate.
 * Project settings then set the probability mode and whether accumulation time and selected-only
 * summing are passed on.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.Helpers.File;
using SesamWindModel;
using System;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public static class AccumulationInputConverter
    {
        /// <summary>
        /// Copies every wave-wind combination into the input, including unselected ones, which are
        /// marked through IsSelected.
        /// </summary>
        public static ResultsAccumulationInput<LoadCaseDefinition> ConvertFromSWiMModel(
            SesamWindExtensionSetUp swimModel,
            FloatingFlsReportType floatingFlsReportType,
            Func<SesamWindExtensionSetUpWaveWindCombination, string> getLoadCaseResultFilePath,
            string capacityFilePath)
        {
            // ToList runs the path delegate once per combination, in combination order, before the
            // input is built, so a failing delegate stops the conversion here.
            var loadCases = swimModel.WaveWindCombination.Select(wwc => new LoadCaseDefinition
            {
                IsSelected = wwc.Selected,
                Name = wwc.Name,
                StartTime = wwc.OffsetTime,
                EndTime = wwc.FatigueStopTime,
                NumberOfOccurrences = wwc.NumberofOccurrences,
                SimulationLength = wwc.GetSimulationLength(swimModel.ProjectSettings),
                ResultsFilePath = getLoadCaseResultFilePath(wwc)
            }).ToList();

            // An unparseable or missing probability mode falls back to AbsoluteOccurrence.
            var probabilityMode = Enum.TryParse<ProbabilityMode>(swimModel.ProjectSettings.ProbabilityMode, out var p) ? p : ProbabilityMode.AbsoluteOccurrence;

            // Under AbsoluteOccurrence both AccumulationTime and SumProbabilitiesForSelectedOnly
            // are left null; any other parsed mode copies them from the project settings.
            var input = new ResultsAccumulationInput<LoadCaseDefinition>
            {
                LoadCases = loadCases,
                FloatingFlsReportType = floatingFlsReportType,
                ProbabilityMode = probabilityMode,
                AccumulationTime = probabilityMode != ProbabilityMode.AbsoluteOccurrence ? swimModel.ProjectSettings.AccumulationTime : null,
                SumProbabilitiesForSelectedOnly = probabilityMode != ProbabilityMode.AbsoluteOccurrence ? swimModel.ProjectSettings.SumProbabilitiesForSelectedOnly : null,
                CapacityFilePath = capacityFilePath
            };

            return input;
        }
    }
}
