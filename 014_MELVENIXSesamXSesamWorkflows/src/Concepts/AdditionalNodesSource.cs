namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

/// <summary>
/// Defines whether nodes are defined by the user or need to be fetched from a SIMA-file
/// </summary>
public enum AdditionalNodesSource
{
    /// <summary>
    /// Nodes need to be specified by the user
    /// </summary>
    None,
    
    /// <summary>
    /// Nodes need to be fetched from a SIMA-file
    /// </summary>
    Sima,
    
    /// <summary>
    /// Nodes need to be fetched from Bladed coupled load case
    /// </summary>
    Bladed
}
