/*
 * Translates a deterministic time condition into script lines on an object named after the
 * concept. The constructor passes its argument text verbatim as the parent of a new
 * DeterministicCondition. Each registered property handler emits a single assignment that copies
 * its argument text unchanged.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class DeterministicTime : H4ConceptBase
{
    public DeterministicTime()
    {
        // Keys include the "waterSurface()." or "water()." accessor exactly as it appears in the
        // source line, while the emitted properties sit directly on the condition.
        LineTranslators.Add("waterSurface().directionSet", TranslateProperty_waterSurface_directionSet);
        LineTranslators.Add("waterSurface().frequencySet", TranslateProperty_waterSurface_frequencySet);
        LineTranslators.Add("waterSurface().phaseSet", TranslateProperty_waterSurface_phaseSet);
        LineTranslators.Add("waterSurface().waveHeightEvaluator", TranslateProperty_waterSurface_waveHeightEvaluator);
        LineTranslators.Add("water().setNoCurrent", TranslateProperty_water_setNoCurrent);
        LineTranslators.Add("water().current", TranslateProperty_water_current);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine($"{conceptName} = new DeterministicCondition({dataInfo}, \"{conceptName}\");");
        return builder.ToString();
    }

    public string TranslateProperty_waterSurface_directionSet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        string translatedLine = $"{conceptName}.DirectionSet = {dataInfo};";
        builder.AppendLine(translatedLine);
        return builder.ToString();
    }

    public string TranslateProperty_waterSurface_frequencySet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        string translatedLine = $"{conceptName}.FrequencySet = {dataInfo};";
        builder.AppendLine(translatedLine);
        return builder.ToString();
    }

    public string TranslateProperty_waterSurface_phaseSet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        string translatedLine = $"{conceptName}.PhaseSet = {dataInfo};";
        builder.AppendLine(translatedLine);
        return builder.ToString();
    }

    public string TranslateProperty_waterSurface_waveHeightEvaluator(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        // The source's wave height evaluator maps to a property of a different name,
        // WaveHeightFunction.
        string translatedLine = $"{conceptName}.WaveHeightFunction = {dataInfo};";
        builder.AppendLine(translatedLine);
        return builder.ToString();
    }

    public string TranslateProperty_water_current(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        // Setting a current also switches the profile on, and setNoCurrent switches it off. In the
        // generated script, whichever line comes last decides.
        builder.AppendLine($"{conceptName}.IncludeCurrentProfile = true;");
        builder.AppendLine($"{conceptName}.CurrentProfile = {dataInfo};");
        return builder.ToString();
    }

    public string TranslateProperty_water_setNoCurrent(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        string translatedLine = $"{conceptName}.IncludeCurrentProfile = false;";
        builder.AppendLine(translatedLine);
        return builder.ToString();
    }
}
