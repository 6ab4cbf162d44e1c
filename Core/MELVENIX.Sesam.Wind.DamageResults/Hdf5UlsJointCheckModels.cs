namespace MELVENIX.Sesam.Wind.DamageResults;

/// <summary>
/// Raw joint-check record read from SESAM Results HDF5 file.
/// </summary>
public class UlsResultsTableRow
{
    public string? Member { get; set; }
    public string? Joint { get; set; }
    public UlsResultsSingleResult? MaximumUlsOfRuns { get; set; }

    /// <summary>
    /// One entry per run; each entry is a candidate for MaximumUlsOfRuns.
    /// </summary>
    public List<UlsResultsSingleResult> AllResults { get; set; } // All results (for runs)
    /// <summary>
    /// Holds one utilization value per run.
    /// </summary>
    public List<double> UtilizationRun { get; set; }
}

public class UlsResultsSingleResult
{
    public string? Position { get; set; }

    /// <summary>
    /// Derived from JointModel.FromString(Position).Brace. Null if the joint model cannot be parsed.
    /// </summary>
    public string? Brace { get; set; }
    /// <summary>
    /// Derived from JointModel.FromString(Position).Chord. Null if the joint model cannot be parsed.
    /// </summary>
    public string? Chord { get; set; }

    public string? Outcome { get; set; }

    public string? RunId { get; set; }
    public string? RunName { get; set; }
    public int Run { get; set; }
    public int LoadCase { get; set; }
    public double UtilizationFactor { get; set; }
    public double LoadFactorGravity { get; set; }
    public double LoadFactorBuoyancy { get; set; }
    public double LoadFactorEnvironment { get; set; }
    public string? SectionName { get; set; }
    public double RelPos { get; set; }

    /// <summary>
    /// This is the name of the file we will pull detailed results from. 
    /// This is the XXXX in either SIMRXXXX files (old) or in the post-processing files.
    /// </summary>
    public string? PostProcessingFileName { get; set; }

    /// <summary>
    /// The post-processing file name, falling back to the default name derived from the run number
    /// when no explicit name is set.
    /// </summary>
    public string? FrameworkFileName
    {
        // The explicit name wins; Helpers.GetPostProcessingFileName(Run, false) is used only when
        // PostProcessingFileName is null, so an empty string is kept as it is.
        get => PostProcessingFileName ?? Helpers.GetPostProcessingFileName(Run, false);
    }
}
