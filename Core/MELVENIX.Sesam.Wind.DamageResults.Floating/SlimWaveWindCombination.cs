/*
 * An init-only snapshot of one wave and wind combination, holding just the values the fatigue
 * report reads. ConvertFrom copies them from the setup model, together with the results file path,
 * simulation length and output location that the caller passes in.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using SesamWindModel;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public class SlimWaveWindCombination : ILoadCase
    {
        public bool IsSelected { get; init; }
        public string Name { get; init; }
        public string ResultsFilePath { get; init; }
        public double NumberOfOccurrences { get; init; }
        public double SimulationLength { get; init; }
        public double StartTime { get; init; }
        public double EndTime { get; init; }
        public string UniqueId { get; init; }
        public double Depth { get; init; }
        public string OutputFileName { get; init; }
        public string OutputFolder { get; init; }
        
        public static SlimWaveWindCombination ConvertFrom(SesamWindExtensionSetUpWaveWindCombination waveWindCombination, string resultsFilePath, double simulationLength , string coupledAnalysisOutputFolder, string coupledAnalysisOutputFileName)
        {
            // StartTime and EndTime are taken from the setup's OffsetTime and FatigueStopTime. In
            // the report they appear as the Start and Stop columns.
            return new SlimWaveWindCombination
            {
                IsSelected = waveWindCombination.Selected,
                Name = waveWindCombination.Name,
                NumberOfOccurrences = waveWindCombination.NumberofOccurrences,
                StartTime = waveWindCombination.OffsetTime,
                EndTime = waveWindCombination.FatigueStopTime,
                ResultsFilePath = resultsFilePath,
                SimulationLength = simulationLength,
                UniqueId = waveWindCombination.UniqueId,
                OutputFolder = coupledAnalysisOutputFolder,
                OutputFileName = coupledAnalysisOutputFileName
            };
        }
    }
}
