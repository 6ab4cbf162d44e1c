/*
 * Builds the ULS command-line flag string: "-v" always, plus "-rec", "-pt N" and "-pr" only when
 * reconstruction is on; for example, reconstruction with parallelism 4 and progress reporting
 * gives "-v -rec -pt 4 -pr".
 */
using MELVENIX.Sesam.Core.Messages;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

public static class UlsAnalysisOptionsExtensions
{
    public static string GetUlsOptions(this UlsAnalysisOptions options)
    {
        var ulsOptions = "-v";
        if (!((PostProcessingAnalysisOptions)options).Reconstruction)
        {
            return ulsOptions;
        }
        ulsOptions += " -rec";
        // A parallelism of 0 adds no -pt flag.
        if (((PostProcessingAnalysisOptions)options).DegreeOfParallelism != 0)
        {
            ulsOptions += $" -pt {((PostProcessingAnalysisOptions)options).DegreeOfParallelism}";
        }
        if (((PostProcessingAnalysisOptions)options).ProgressReporting)
        {
            ulsOptions += " -pr";
        }
        return ulsOptions;
    }
}
