/*
 * Turns a structure model into an element model and a CompartmentModel named CompartmentModel_
 * followed by the concept name. The constructor returns the element-model script directly. It
 * stores the compartment-model script in a workspace dictionary and also records links between the
 * structure, element, compartment and hydro models there.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class StructureModel : H4ConceptBase
{
    public static string GetCompartmentModelName(string conceptName)
    {
        return "CompartmentModel_" + conceptName;
    }

    public StructureModel()
    {
        LineTranslators.Add("setModelTranslation", TranslateMethod_setModelTranslation);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Resets the shared compartment counter to -1 for each new structure model.
        Translator.HydroModel.CompartmentIndex = -1;

        // Parameters come in this order: hydro model name, element enum type, and handle or file
        // path.
        var parameters = GetParameters(dataInfo);
        string hydroModelName = parameters[0].Trim();
        string elementEnumType = parameters[1].Trim();
        string handleOrfilepath = parameters[2].Trim();

        StringBuilder ts = new();
        string elementModelName = TranslateToElementModelConstructor(ts, conceptName, elementEnumType, handleOrfilepath, cleanJsFilePath, workspaceFolderPath);
        string compartmentModelName = GetCompartmentModelName(conceptName);
        StringBuilder scriptCompartmentModel = new();
        scriptCompartmentModel.AppendLine($"{hydroModelName} = Reference(\"/Workspace/HydroModels/{hydroModelName}\");");
        scriptCompartmentModel.AppendLine($"{compartmentModelName} = new CompartmentModel({hydroModelName}, \"{compartmentModelName}\");");
        scriptCompartmentModel.AppendLine($"{compartmentModelName}.ElementModel = DeferredReference(\"/Workspace/Models/{elementModelName}\");");
        scriptCompartmentModel.AppendLine($"{compartmentModelName}.Compartments.Clear();");
        // Add throws if a compartment model with this name is already stored, so each structure
        // concept name can be translated only once.
        Translator.Workspace.CompartmentModelToItsCreateScriptsDictionary.Add(compartmentModelName, scriptCompartmentModel.ToString());
        Translator.Workspace.StructureModelToElementModelDict[conceptName] = elementModelName;
        Translator.Workspace.ElementModelToCompartmentModelDict[elementModelName] = compartmentModelName;
        Translator.Workspace.HydroModelToStructureModelDict[hydroModelName] = conceptName;

        return ts.ToString();
    }

    public string TranslateMethod_setModelTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder ts = new();
        // Turns, for example, Vector3d(1, 0, 0) into new Direction3D(1, 0, 0). Only the first
        // translation recorded for a concept is kept.
        string translation = dataInfo.Replace("Vector3d", "new Direction3D");
        if (!Translator.Workspace.StructureModelToItsTranslationDictionary.ContainsKey(conceptName))
        {
            Translator.Workspace.StructureModelToItsTranslationDictionary.Add(conceptName, translation);
        }

        string compartmentModelName = GetCompartmentModelName(conceptName);
        ts.AppendLine($"{compartmentModelName}.Translation = {translation};");
        return string.Empty;
    }
}
