using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for Functionality concepts that provide Archive files.
/// </summary>
public interface IArchiveFileProvider : IConcept
{
    /// <summary>
    /// Returns the whole list of archive files
    /// No need to return existing files as it will be automatilly checked.
    /// </summary>        
    IEnumerable<string> GetArchiveFiles();       
}
