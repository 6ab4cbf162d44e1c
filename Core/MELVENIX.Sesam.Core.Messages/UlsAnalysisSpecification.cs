namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// Specification for ULS (strength) checks, with one file path per input the ULS solver, load case
/// manager and worst result search read. All paths are optional and may be null.
/// </summary>
public class UlsAnalysisSpecification: AnalysisSpecification
{
    /// <summary>
    /// Path to the Sestra input file. All input models must look for their load cases in the same directory.
    /// </summary>
    public string? SestraInputFile { get; set; }

    /// <summary>
    /// Path to the load file. It instructs the load case manager.
    /// </summary>
    public string? LoadFile { get; set; }

    /// <summary>
    /// Path to the ULS command file. Instructs the ULS solver what output request to execute.
    /// </summary>
    public string? UlsCommandFile { get; set; }

    /// <summary>
    /// Path to the ULS model file. This file decides if DExter, eigenvalue or dynamic analysis will be executed.
    /// </summary>
    public string? UlsModelFile { get; set; }

    /// <summary>
    /// Path to the yield model file. If you are using a custom yield model, you need to set CustomYieldCriteria to true on a AnalysisParameters file.
    /// </summary>
    public string? YieldModelFile { get; set; }

    /// <summary>
    /// Path to the results interface file. Identifies what element to do worst result search on,
    /// and how many worst results to output.
    /// </summary>
    public string? ResultsInterfaceFile { get; set; }
}
