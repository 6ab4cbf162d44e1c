/*
 * Plain holder for one checkpoint's fatigue data under one load case.
 * FloatingResultsConverter.FromIFatigueResult turns it into a report row.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public class SwimFatigueResult : IFatigueResult<SlimWaveWindCombination>
    {
        public SlimWaveWindCombination LoadCaseData { get; set; }
        public ISesamCheckPoint CheckPoint { get; set; }
        public FatigueData FatigueData { get; set; }
    }
}
