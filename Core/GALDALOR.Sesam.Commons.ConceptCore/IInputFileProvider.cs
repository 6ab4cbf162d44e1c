using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for Functionality concepts that provide input files.
/// </summary>
public interface IInputFileProvider : IConcept
{
    /// <summary>
    /// Get input files, files AND infromation pertaining to it.
    /// </summary>        
    IEnumerable<FileConceptInfo> GetInputFiles();       
}
