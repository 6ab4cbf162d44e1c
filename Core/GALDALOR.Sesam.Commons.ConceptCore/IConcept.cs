using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// A concept interface.
/// </summary>
public interface IConcept : IWorkspaceObject
{
    /// <summary>
    /// The name of this concept.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Returns the full path to <paramref name="filename"/> in this concept's workspace folder.
    /// </summary>
    string GetFilePath(string filename);

    /// <summary>
    /// Returns the path that identifies this concept.
    /// </summary>
    string GetConceptPath();
}
