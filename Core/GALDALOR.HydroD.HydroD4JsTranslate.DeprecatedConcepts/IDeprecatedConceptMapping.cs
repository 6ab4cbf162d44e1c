/*
 * Pairs a deprecated script type name with its replacement name.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.DeprecatedConcepts;

public interface IDeprecatedConceptMapping
{
    string DeprecatedTypeName { get; }
    string ReplacementTypeName { get; }
}
