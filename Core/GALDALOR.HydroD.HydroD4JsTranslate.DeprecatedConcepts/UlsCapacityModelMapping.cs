/*
 * Renames UlsCapacityModel( calls to CapacityModel(; reflection discovery picks it up without
 * registration.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.DeprecatedConcepts;

public class UlsCapacityModelMapping : IDeprecatedConceptMapping
{
    public string DeprecatedTypeName => "UlsCapacityModel";
    public string ReplacementTypeName => "CapacityModel";
}
