using System;

namespace GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;

/// <summary>
/// Generates names for new concepts.
/// </summary>
public interface IConceptNameGenerator
{
    /// <summary>
    /// Returns a name for a new child of parent, based on a free-text suggestion.
    /// </summary>
    string GenerateConceptName(ICompositeConcept parent, string suggestedName);

    /// <summary>
    /// Returns a name for a new child of parent, based on the child's type.
    /// </summary>
    string GenerateConceptName(ICompositeConcept parent, Type childConceptType);
}
