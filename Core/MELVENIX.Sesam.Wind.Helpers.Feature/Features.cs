/*
 * Process-wide feature switches held as static properties that any code can set at run time; three
 * default to true and the other four start false.
 */
namespace MELVENIX.Sesam.Wind.Helpers.Feature
{
    public sealed class Features
    {
        public static bool UploadAllResultsToSesamInsight { get; set; }
        public static bool UploadFloatingFlsToSesamInsight { get; set; } = true;
        public static bool ShowRuntimePredictionEstimates { get; set; }
        public static bool IncludeBladedLineLoads { get; set; }
        public static bool AllowScoreForBeamUls { get; set; }
        public static bool WaveSlamAndSlap { get; set; } = true;
        public static bool MultipleLoadFilesSupport { get; set; } = true;
    }
}
