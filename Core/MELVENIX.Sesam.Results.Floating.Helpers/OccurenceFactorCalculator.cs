/*
 * Converts a load case's occurrence count into a weight for accumulation. The generic overload
 * takes the fatigue window length from the load case's times and sums occurrences over all load
 * cases, or only selected ones. It then hands these, with the input's probability mode and
 * accumulation years, to the scalar overload.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Results.Floating.Helpers;

	public static class OccurenceFactorCalculator
    {
        /// <summary>
        /// 3600 × 24 × 365 = 31,536,000 seconds, with leap days ignored.
        /// </summary>
        private const double OneYearInSeconds = 3600 * 1 * 365 * 24;
        public static double CalculateOccurrenceFactor(double simulationLength, double occurrences, double sumOfOccurrences, ProbabilityMode probabilityMode, double? accumulateResultsYears)
        {
            var occurrenceFactor = probabilityMode switch
            {
                ProbabilityMode.AbsoluteOccurrence => occurrences * simulationLength,
                ProbabilityMode.Probability => occurrences * GetTimeInSeconds(accumulateResultsYears),
                ProbabilityMode.RelativeOccurrence => !MathHelper.IsNotZero(sumOfOccurrences - 0, 1e-13) ? 0 : occurrences / sumOfOccurrences * GetTimeInSeconds(accumulateResultsYears),
                _ => 0d,
            };
            return occurrenceFactor;

            static double GetTimeInSeconds(double? years)
            {
                // Probability and relative modes need accumulation years, and null throws.
                // Relative mode avoids the throw when the occurrence total is zero.
                if (years == null)
                {
                    throw new ArgumentException("Failed to calculate occurence factor without accumulation time.", "accumulateResultsYears");
                }

                return years.Value * OneYearInSeconds;
            }
        }

		public static double CalculateOccurrenceFactor<TLoadCase>(TLoadCase loadCase, IResultsAccumulationInput<TLoadCase> input) where TLoadCase : ILoadCase
        {
            var simulationLength = TimingCalculator.GetRealSimulationLength(loadCase.SimulationLength, loadCase.StartTime, loadCase.EndTime);
            // A null SumProbabilitiesForSelectedOnly counts as false, so every load case is
            // summed.
            var sumOfOccurrences = (input.SumProbabilitiesForSelectedOnly == true) ? input.LoadCases.Where(x => x.IsSelected).Sum(x => x.NumberOfOccurrences) : input.LoadCases.Sum(x => x.NumberOfOccurrences);
            return CalculateOccurrenceFactor(simulationLength, loadCase.NumberOfOccurrences, sumOfOccurrences, input.ProbabilityMode, input.AccumulationTime);
        }
    }
