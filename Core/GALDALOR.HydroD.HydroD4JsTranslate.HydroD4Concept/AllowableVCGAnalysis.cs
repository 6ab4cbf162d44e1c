/*
 * Replaces each allowable VCG analysis with an empty MaximumKgAnalysis under the workspace
 * analyses folder and records a not-supported note.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class AllowableVCGAnalysis : H4ConceptBase
{
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        AddNotSupportedInfo("AllowableVCGAnalysis", "One empty MaximumKGAnalysis is created for each HydroD4 AVCG analysis. Properties must be specified manually by the user.");
        
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");
        // The verbatim string doubles the quotes, so for conceptName A the line reads
        // MaximumKgAnalysis_A = new MaximumKgAnalysis(Analyses, "MaximumKgAnalysis_A");
        stringBuilder.AppendLine($@"{"MaximumKgAnalysis_" + conceptName} = new MaximumKgAnalysis(Analyses, ""{"MaximumKgAnalysis_" + conceptName}"");");
        return stringBuilder.ToString();
    }
}
