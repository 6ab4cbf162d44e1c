/*
 * Registers setLength, setPreTension, setStiffness, setOffsetX and setOffsetY as translations onto
 * properties of the same names. It builds the constructor through Translator.TranslationBuilder,
 * passing TLPProperty and Properties.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class TLPSection : H4ConceptBase
{
    public TLPSection()
    {
        AddPropertyTranslation("setLength", "Length", null, null);
        AddPropertyTranslation("setPreTension", "PreTension", null, null);
        AddPropertyTranslation("setStiffness", "Stiffness", null, null);
        AddPropertyTranslation("setOffsetX", "OffsetX", null, null);
        AddPropertyTranslation("setOffsetY", "OffsetY", null, null);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        return Translator.TranslationBuilder.GetContainerAndConceptTranslation("TLPProperty", conceptName, "Properties");
    }
}
