using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for copying concepts to other Sesam applications via the clipboard.
/// </summary>
public interface IConceptClipboard
{
    /// <summary>
    /// Get concepts from clipboard and return result along with concepts.
    /// </summary>
    ClipboardConceptsResult GetConceptsFromClipboard();

    /// <summary>
    /// Store concepts on clipboard.
    /// </summary>
    void PutConceptsToClipboard(List<IConcept> concepts);
}
