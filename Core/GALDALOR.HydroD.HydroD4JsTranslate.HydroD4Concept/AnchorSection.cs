/*
 * Maps four anchor section setters to target properties named without the set prefix. It creates
 * the concept as an AnchorProperty in the Properties container through the shared translation
 * builder, and dataInfo is not used.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class AnchorSection : H4ConceptBase
{
    public AnchorSection() {
        AddPropertyTranslation("setPreTension", "PreTension", null, null);
        AddPropertyTranslation("setHorizontalStiffness", "HorizontalStiffness", null, null);
        AddPropertyTranslation("setVerticalStiffness", "VerticalStiffness", null, null);
        AddPropertyTranslation("setAngleSeaSurface", "AngleSeaSurface", null, null);
    }
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        return Translator.TranslationBuilder.GetContainerAndConceptTranslation("AnchorProperty", conceptName, "Properties");
    }
}
