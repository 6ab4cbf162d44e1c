/*
 * Turns a surface model into a SecondOrderFreeSurfaceModel on a loading condition, and adds an
 * element model when the source format is a FEM file. The mass-file format is reported as
 * unsupported and gets only the constructor line. Each loading condition keeps the first surface
 * model mapped to it.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class SurfaceModel : H4ConceptBase
{
    public SurfaceModel()
    {
        LineTranslators.Add("setModelTranslation", TranslateMethod_setModelTranslation);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Resets the shared off-body point counter, which WadamOffbodyPoints.addPoint also uses.
        Translator.HydroModel.OffbodyPointIndex = 0;
        var parameters = GetParameters(dataInfo);
        StringBuilder ts = new();
        string loadingConditionId = parameters[0].Trim();
        string formatId = parameters[1].Trim();
        ts.AppendLine($"{conceptName} = new SecondOrderFreeSurfaceModel({loadingConditionId}, \"{conceptName}\");");
        if (formatId.Equals("ElementEnumsMassFile"))
        {
            AddNotSupportedInfo("SurfaceModel->ElementEnumsMassFile", "HydroD no longer support free surface model defined by Wasim mass-file");
        }
        else if (formatId.Equals("ElementEnumsFEMFile"))
        {
            // A third parameter, the handle or file path, is read only for the FEM format.
            string handleOrFilepath = parameters[2].Trim();
            string elementModelName = TranslateToElementModelConstructor(ts, conceptName, formatId, handleOrFilepath, cleanJsFilePath, workspaceFolderPath);
            ts.AppendLine($"{conceptName}.ElementModel = DeferredReference(\"/Workspace/Models/{elementModelName}\");");
            if (!Translator.Workspace.SurfaceModelToElementModelName.ContainsKey(conceptName))
            {
                Translator.Workspace.SurfaceModelToElementModelName.Add(conceptName, elementModelName);
            }
        }

        if (!Translator.Workspace.LoadingConditionToSurfaceModel.ContainsKey(loadingConditionId))
        {
            Translator.Workspace.LoadingConditionToSurfaceModel.Add(loadingConditionId, conceptName);
        }
        return ts.ToString();
    }

    public string TranslateMethod_setModelTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Translation is reported as unsupported and emits no script.
        AddNotSupportedInfo(conceptName + "->Translation", "Translate property is no longer supported in this version of HydroD");
        return string.Empty;
    }
}
