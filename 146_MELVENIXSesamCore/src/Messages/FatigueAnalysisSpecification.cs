namespace MELVENIX.Sesam.Core.Messages;

/// <summary>
/// A record containing the information needed to perform a fatigue analysis.
/// </summary>
public class FatigueAnalysisSpecification : AnalysisSpecification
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
    /// Path to the Screening Command file (.fcr), relative to the analysis root. The user can edit the
    /// screening command file to use more advanced features in fatigue.
    /// </summary>
    public string? ScreeningCommandFile { get; set; }

    /// <summary>
    /// Path to the Hot Spot Command file (.fcr), relative to the analysis root. The user can edit the
    /// Hot Spot command file to use more advanced features in fatigue.
    /// </summary>
    public string? HotSpotCommandFile { get; set; }
    
    /// <summary>
    /// Path to the Screening Model file (.fmo), relative to the analysis root.
    /// </summary>
    public string? ScreeningModelFile { get; set; }
    
    /// <summary>
    /// Path to the Hot Spot Model file (.fmo), relative to the analysis root.
    /// </summary>
    public string? HotSpotModelFile { get; set; }
    
    /// <summary>
    /// Path to the result-interface file (.xml), relative to the analysis root.
    /// </summary>
    public string? ResultsInterfaceFile { get; set; } 
}
