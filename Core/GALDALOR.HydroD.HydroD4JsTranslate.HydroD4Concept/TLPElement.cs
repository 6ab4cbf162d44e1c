/*
 * Turns a TLP element into a TLPElement constructor line and maps setNodeNumber and tlpSection to
 * the Node and TLPProperty properties. Every argument is copied into the script unchanged, with no
 * unit or parameter parsing.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class TLPElement : H4ConceptBase
{
    public TLPElement()
    {
        LineTranslators.Add("setNodeNumber", TranslateMethod_setNodeNumber);
        LineTranslators.Add("tlpSection", TranslateProperty_tlpSection);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder scriptCreateTlpElement = new();
        scriptCreateTlpElement.AppendLine($"{conceptName} = new TLPElement({dataInfo}, \"{conceptName}\");");
        return scriptCreateTlpElement.ToString();
    }

    public string TranslateMethod_setNodeNumber(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder ts = new();
        ts.AppendLine($"{conceptName}.Node = {dataInfo};");
        return ts.ToString();
    }

    /// <summary>
    /// Registered under tlpSection, so the value is the section reference and becomes the element's
    /// TLPProperty.
    /// </summary>
    public string TranslateProperty_tlpSection(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder ts = new();
        ts.AppendLine($"{conceptName}.TLPProperty = {dataInfo};");
        return ts.ToString();
    }
}
