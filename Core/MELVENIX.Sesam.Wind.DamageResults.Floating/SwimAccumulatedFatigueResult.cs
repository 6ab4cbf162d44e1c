/*
 * Plain holder pairing a checkpoint with its accumulated fatigue data and worst load case.
 * FloatingResultsConverter.FromIAccumulatedResults turns it into a report row.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public class SwimAccumulatedFatigueResult : IAccumulatedResults<SlimWaveWindCombination>
    {
        public SlimWaveWindCombination WorstLoadCase { get; set; }
        public ISesamCheckPoint CheckPoint { get; set; }

        public AccumulatedFatigueData Fatigue { get; set; }
    }
}
