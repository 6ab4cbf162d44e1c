using System.Collections.Generic;

namespace MELVENIX.SesamX.SesamWorkflows.Commands.CopyFile;

/// <summary>
/// Context for CopyFiles task
/// </summary>
public class CopyFilesContext
{

    #region Properties

    /// <summary>
    /// Dictionary of source and destination pairs
    /// Key: fully specified path to the source
    /// Value: fully specified path to the destination
    /// </summary>
    public Dictionary<string, string> SourceDestinationDictionary { get; set; } = new();

    #endregion Properties
}
