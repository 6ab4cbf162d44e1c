namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for marking concepts as created from a Concept Template
/// </summary>
public interface IConceptFromTemplate
{
    /// <summary>
    /// Determines if the concept is created from a concept template file
    /// </summary>
    public bool FromConceptTemplate { get; set; }
}
