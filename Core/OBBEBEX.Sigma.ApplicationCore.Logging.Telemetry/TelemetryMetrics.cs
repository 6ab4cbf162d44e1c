/*
 * Holds the fixed key strings used to name telemetry measurements, plus a helper that builds a
 * per-type count key from a format pattern.
 */
namespace OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry
{
    public static class TelemetryMetrics
    {
        public const string ConceptsCount = "ConceptsCount";
        public const string Count = "Count";
        public const string DesignLoadCasesCount = "DlcCount";
        public const string ElapsedMilliseconds = "ElapsedMilliseconds";
        public const string ElapsedSeconds = "ElapsedSeconds";
        public const string Index = "Index";
        public const string ScriptLength = "ScriptLength";
        public const string SizeB = "SizeB";
        public const string SizeKb = "SizeKB";
        public const string WorkflowRunsCount = "WorkflowRunsCount";
        public const string TotalCount = "Count.Total";
        public const string TypeCountFormat = "Count.{0}";
        
        /// <summary>
        /// Substitutes the type name into TypeCountFormat, so "Concept" yields "Count.Concept",
        /// alongside the "Count.Total" key.
        /// </summary>
        public static string FormatTypeCount(string typeName) => string.Format(TypeCountFormat, typeName);
    }
}
