/*
 * Carries a translation's output: the generated script, limitation notes, unit support and error
 * text. The two info texts can be set after creation.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class TranslationResult
{
    public string? HydroD5Scripts { get; init; }
    public List<string>? LimitationInfo { get; init; }
    public bool AreInputUnitsSupported { get; init; }
    public string? InputUnitsInfo { get; set; }
    public string? FileLocationInfo { get; set; }
    public string? ErrorMessage { get; init; }
}
