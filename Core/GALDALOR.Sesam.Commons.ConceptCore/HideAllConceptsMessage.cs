/*
 * Immutable message record whose only payload is a ViewSetting, with value-based equality.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public record HideAllConceptsMessage(ViewSetting ViewHost);
