namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel
{
    /// <summary>
    /// Parameters for FLS Design Load Case analysis.
    /// </summary>
    /// <param name="SimaFolder">SIMA output folder path</param>
    /// <param name="SimaBladedFileName">SIMA/Bladed file name</param>
    /// <param name="FlsWorkingDirectory">FLS working directory</param>
    /// <param name="LoadFactorStatic">Static load factor</param>
    /// <param name="LoadFactorDynamic">Dynamic load factor</param>
    /// <param name="ProbabilityOccurrence">Probability of occurrence</param>
    /// <param name="RunWorkingDirectory">Run working directory override</param>
    /// <param name="Duration">Duration</param>
    /// <param name="StartTime">Start time</param>
    public record FlsDlcAnalysisParameters(
        string SimaFolder,
        string SimaBladedFileName,
        string FlsWorkingDirectory,
        double? LoadFactorStatic,
        double? LoadFactorDynamic,
        double? ProbabilityOccurrence,
        string RunWorkingDirectory = null,
        double? Duration = null,
        double? StartTime = null);
}
