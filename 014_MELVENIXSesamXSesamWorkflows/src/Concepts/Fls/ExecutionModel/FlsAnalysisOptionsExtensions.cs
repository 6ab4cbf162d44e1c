/*
 * Turns fatigue option objects into command-line argument strings for SesamCore runs and the
 * accumulation subcommands. Each builder appends flags in a fixed order, and every file path goes
 * through Quote so that a path with spaces stays one argument. Options that are off or empty add
 * nothing to the string.
 */
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using System;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel;

public static class FlsAnalysisOptionsExtensions
{
    /// <summary>
    /// Always starts with -v and appends each enabled flag in turn, while a DegreeOfParallelism of
    /// 0 leaves -pt out; Reconstruction and Screen on with parallelism 4 give "-v -rec -s -pt 4".
    /// </summary>
    public static string GetFlsOptions(this FatigueExecutionOptions options)
    {
        string runOptions = "-v";

        if (options.Reconstruction)
        {
            runOptions = $"{runOptions} -rec";
        }

        if (options.CheckHotSpots)
        {
            runOptions = $"{runOptions} -hs";
        }

        if (options.Screen)
        {
            runOptions = $"{runOptions} -s";
        }

        if (options.DegreeOfParallelism != 0)
        {
            runOptions = $"{runOptions} -pt {options.DegreeOfParallelism}";
        }

        return runOptions;
    }

    public static string GetAccumulationGenerateInputOptions(AccumulationGenerateInputOptions options)
    {
        ArgumentNullException.ThrowIfNull(options, nameof(options));

        var accumulationOptions = "-t ";
        // Any run type other than the three listed leaves an empty value after -t.
        accumulationOptions += options.Type switch
        {
            FatigueRunType.Screening => "ElementScreening",
            FatigueRunType.HotspotPlate => "HotSpotPlate",
            FatigueRunType.HotspotPlateMultidirectional => "HotSpotMultiDirectional",
            _ => string.Empty,
        };

        accumulationOptions += $" -m {options.ProbabilityMode}";

        accumulationOptions += $" -lcd {Quote(options.LoadCasesFilePath)}";

        accumulationOptions += $" -at {options.YearOfAccumulation}";

        // Only Screening needs a capacity model; for the other types CapacityModelPath is ignored
        // even when set.
        if (options.Type == FatigueRunType.Screening)
        {
            if (string.IsNullOrEmpty(options.CapacityModelPath))
            {
                throw new ArgumentException($"Capacity model path is required for {nameof(FatigueRunType.Screening)}");
            }

            accumulationOptions += $" -cm {Quote(options.CapacityModelPath)}";
        }

        if (options.UseSelectedOnly)
        {
            accumulationOptions += " -so";
        }

        // The output path always comes last: HotspotPlate over 20 years without the selection flag
        // gives -t HotSpotPlate -m <mode> -lcd "lc.csv" -at 20 -o "out.json".
        accumulationOptions += $" -o {Quote(options.OutputFilePath)}";

        return accumulationOptions;
    }

    public static string GetAccumulationGenerateLcdTemplateOptions(string outputFilePath)
    {
        return $"-o {Quote(outputFilePath)}";
    }

    /// <summary>
    /// Gets the accumulation options.
    /// </summary>
    /// <param name="compact">if set to <c>true</c> [compact].</param>
    /// <param name="outputFilePath">The output file path.</param>
    /// <returns></returns>
    public static string GetAccumulationOptions(bool compact = false, string outputFilePath = null)
    {
        // Starts empty, so each flag carries its own leading space; compact with out.json gives
        // -co -o "out.json" with a leading space, and neither gives an empty string.
        var accumulationOptions = string.Empty;

        if (compact)
        {
            accumulationOptions += " -co"; // Compact
        }

        if (!string.IsNullOrEmpty(outputFilePath))
        {
            accumulationOptions += $" -o {Quote(outputFilePath)}"; // Output file
        }

        return accumulationOptions;
    }

    /// <summary>
    /// Leaves null, empty or already quoted paths unchanged, so quoting twice does no harm; C:\my
    /// dir\a.csv becomes "C:\my dir\a.csv".
    /// </summary>
    private static string Quote(string path)
    {
        if (string.IsNullOrEmpty(path) || (path.StartsWith('"') && path.EndsWith('"')))
        {
            return path;
        }

        return $"\"{path}\"";
    }
}
