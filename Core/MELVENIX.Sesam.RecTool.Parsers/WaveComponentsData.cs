/*
 * Carries parser output: wave component sets, a declared component count and an optional duration.
 */
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public record WaveComponentsData
	{
		public List<WaveComponentSet> WaveComponentSets { get; set; } = [];
		public int NumberOfComponents { get; set; }
		public double? Duration { get; set; }
    }
}
