using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for Functionality concepts that provide input and output files.
/// </summary>
public interface IInputOutputFileProvider : IConcept
{
    /// <summary>
    /// Get input files.
    /// </summary>        
    IEnumerable<string> GetInputFiles();

    /// <summary>
    /// Get output files.
    /// </summary>        
    IEnumerable<string> GetOutputFiles();
}
