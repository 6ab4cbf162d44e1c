namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A record containing the information needed to perform a ULS analysis.
/// </summary>
public class UlsAnalysisSpecification : AnalysisSpecification
{
    /// <summary>
    /// Path to the main Sestra input file (.SIN3), relative to the analysis root.
    /// </summary>
    public string? SestraInputFile { get; set; }
    
    /// <summary>
    /// Path to the Load file (.FEM), relative to the analysis root. The Load file contains information
    /// about the load sets and how they are combined together with environmental conditions.
    /// </summary>
    public string? LoadFile { get; set; }
    
    /// <summary>
    /// Path to the Uls Command file (.fcr), relative to the analysis root. The user can edit the
    /// uls command file to use more advanced features in uls.
    /// </summary>
    public string? UlsCommandFile { get; set; }
    
    /// <summary>
    /// Path to the ULS Model file (.fmo), relative to the analysis root.
    /// </summary>
    public string? UlsModelFile { get; set; }
    
    /// <summary>
    /// Path to the Yield Model file (.fmo), relative to the analysis root.
    /// </summary>
    public string? YieldModelFile { get; set; }
    
    /// <summary>
    /// Path to the result-interface file (.xml), relative to the analysis root.
    /// </summary>
    public string? ResultsInterfaceFile { get; set; } 
}
