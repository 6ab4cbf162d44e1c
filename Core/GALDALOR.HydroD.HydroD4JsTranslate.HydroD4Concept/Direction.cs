/*
 * Creates a direction concept through the shared translation builder in the Environment container
 * and sets its Angle from the constructor argument text.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Direction : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        Translator.TranslationBuilder.AppendContainerAndConceptTranslation(builder, "MainDirection", conceptName, "Environment");
        Translator.TranslationBuilder.AppendTranslatedPropertyLine(builder, "Angle", conceptName, dataInfo);
        return builder.ToString();
    }
}
