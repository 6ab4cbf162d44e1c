using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Interface for managing InputUnit model 
/// </summary>
public interface IInputUnitManager 
{
    /// <summary>
    /// Gets all input units files.
    /// </summary>
    /// <returns>IEnumerable&lt;System.String&gt;.</returns>
    IEnumerable<string> GetAllInputUnitFiles();

    /// <summary>
    /// Gets the default input unit file.
    /// </summary>
    /// <returns>System.String.</returns>
    string GetDefaultInputUnitFile();        
}
