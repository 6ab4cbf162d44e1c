namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Marks a concept that shows no visibility control in the browser and that the show/hide commands pass by.
/// </summary>
public interface IConceptWithoutVisibilityControl
{
}
