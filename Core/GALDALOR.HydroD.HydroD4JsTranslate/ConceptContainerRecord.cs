/*
 * Immutable positional record pairing a concept type name with a default name.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate;

internal record ConceptContainerRecord(string TypeName, string DefaultName);
