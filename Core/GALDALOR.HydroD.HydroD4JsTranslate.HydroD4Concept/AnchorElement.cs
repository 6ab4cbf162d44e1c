/*
 * Translates an anchor element concept and its setters into target script lines. Each registered
 * handler copies dataInfo verbatim into one assignment on the concept. The constructor passes
 * dataInfo as the first constructor argument, so whatever expression the script held reaches the
 * output unchanged.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class AnchorElement : H4ConceptBase
{
    public AnchorElement()
    {
        LineTranslators.Add("setFairleadNodeNumber", TranslateMethod_setFairleadNodeNumber);
        LineTranslators.Add("setWindlassNodeNumber", TranslateMethod_setWindlassNodeNumber);
        LineTranslators.Add("setAngleXAxis", TranslateMethod_setAngleXAxis);
        // This key has no set prefix and is handled by a property translator, so a script
        // assignment to anchorSection becomes an AnchorProperty assignment.
        LineTranslators.Add("anchorSection", TranslateProperty_anchorSection);
    }
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {

        var sb = new StringBuilder();

        // There is no parsing or unit translation here: a node number, angle or object name in
        // dataInfo lands in the output exactly as written.
        sb.AppendLine($"{conceptName} = new AnchorElement({dataInfo}, \"{conceptName}\");");
        return sb.ToString();
    }
    
    // AnchorElement properties
    public string TranslateMethod_setFairleadNodeNumber(string conceptName, string dataInfo, string cleanJsFilePath, string? workspaceFolderPath) {

        var sb = new StringBuilder();
        sb.AppendLine($"{conceptName}.FairleadNode = {dataInfo};");
        return sb.ToString();
    }

    public string TranslateMethod_setWindlassNodeNumber(string conceptName, string dataInfo, string cleanJsFilePath, string? workspaceFolderPath) {

        var sb = new StringBuilder();
        sb.AppendLine($"{conceptName}.WindlassNode = {dataInfo};");
        return sb.ToString();
    }

    public string TranslateMethod_setAngleXAxis(string conceptName, string dataInfo, string cleanJsFilePath, string? workspaceFolderPath) {

        var sb = new StringBuilder();
        sb.AppendLine($"{conceptName}.XaxisAngle = {dataInfo};");
        return sb.ToString();
    }

    public string TranslateProperty_anchorSection(string conceptName, string dataInfo, string cleanJsFilePath, string? workspaceFolderPath) {

        var sb = new StringBuilder();
        sb.AppendLine($"{conceptName}.AnchorProperty = {dataInfo};");
        return sb.ToString();
    }
}
