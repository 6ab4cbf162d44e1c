/*
 * Turns compartment concepts into script on a compartment model derived from their structure
 * model. The constructor emits that model's create scripts only on the first compartment of a
 * structure model. It then adds one Compartment entry at an index counted per structure model. The
 * property translators write to HydroModel.CompartmentIndex, which the constructor last set. So a
 * compartment's properties must follow its own constructor and come before the next compartment's
 * constructor.
 */
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Compartment : H4ConceptBase
{
    public Compartment()
    {
        LineTranslators.Add("permeability", TranslateProperty_permeability);
        LineTranslators.Add("deckTank", TranslateProperty_deckTank);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        var structureModelName = parameters[0].Trim();
        var loadCaseNumber = parameters[1].Trim();

        var compartmentModelName = StructureModel.GetCompartmentModelName(structureModelName);

        StringBuilder builder = new StringBuilder();

        // Only the first compartment on a structure model emits the create scripts, the optional
        // translation line and the separator; later ones skip straight to adding their entry.
        if (!Translator.Workspace.StructureModelToCompartmentModelDictionary.ContainsKey(structureModelName))
        {
            Translator.Workspace.StructureModelToCompartmentModelDictionary.Add(structureModelName, compartmentModelName);
            // The create scripts must already be registered for this compartment model, since the
            // indexer throws if the key is absent.
            var createScripts = Translator.Workspace.CompartmentModelToItsCreateScriptsDictionary[compartmentModelName];
            builder.Append(createScripts);

            if (Translator.Workspace.StructureModelToItsTranslationDictionary.ContainsKey(structureModelName))
            {
                var translation = Translator.Workspace.StructureModelToItsTranslationDictionary[structureModelName];
                builder.AppendLine($"{compartmentModelName}.Translation = {translation};");
            }

            builder.AppendLine($"////");
        }

        // Counted before this compartment is registered, so the first compartment of a structure
        // model gets 0 and the second gets 1.
        var compartmentModelIndex = Translator.HydroModel.CompartmentNameToItsStructureModelDictionary.Values.Count(name => name == structureModelName);
        Translator.HydroModel.CompartmentIndex = compartmentModelIndex;
        // Dictionary.Add throws if the same concept name is constructed twice.
        Translator.HydroModel.CompartmentNameToIndexDictionary.Add(conceptName, compartmentModelIndex);
        Translator.HydroModel.CompartmentNameToItsStructureModelDictionary.Add(conceptName, structureModelName);
        Translator.HydroModel.CompartmentNameToLoadCaseNumberDictionary.Add(conceptName, loadCaseNumber);

        builder.AppendLine($"{compartmentModelName}.Compartments.Add(new Compartment());");
        // The index counts only the compartments of this structure model, so each model's
        // compartments start at index 0 in their own list.
        builder.AppendLine($"{compartmentModelName}.Compartments[{compartmentModelIndex}].LoadCaseNumber = {loadCaseNumber};");
        builder.AppendLine($"{compartmentModelName}.Compartments[{compartmentModelIndex}].CompartmentName = \"{conceptName}\";");
        builder.AppendLine($"{compartmentModelName}.Compartments[{compartmentModelIndex}].IsVisible = true;");
        return builder.ToString();
    }

    public string TranslateProperty_permeability(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Uses the index of the most recently constructed compartment, not a lookup by concept
        // name.
        var i = Translator.HydroModel.CompartmentIndex;
        var compartmentModelName = StructureModel.GetCompartmentModelName(Translator.HydroModel.CompartmentNameToItsStructureModelDictionary[conceptName]);
        StringBuilder builder = new StringBuilder();
        builder.AppendLine($"{compartmentModelName}.Compartments[{i}].Permeability = {dataInfo};");
        builder.AppendLine($"{compartmentModelName}.Compartments[{i}].StructureReduction = {Permeability.GetStructureReductionName(dataInfo)};");
        return builder.ToString();
    }

    public string TranslateProperty_deckTank(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var i = Translator.HydroModel.CompartmentIndex;
        var compartmentModelName = StructureModel.GetCompartmentModelName(Translator.HydroModel.CompartmentNameToItsStructureModelDictionary[conceptName]);
        // dataInfo names a DeckTank concept registered earlier by its constructor; an unknown name
        // emits nothing.
        if(Translator.Workspace.DeckTankDictionary.ContainsKey(dataInfo))
        {
            var isDeckTank = Translator.Workspace.DeckTankDictionary[dataInfo];
            StringBuilder builder = new StringBuilder();
            // bool.ToString gives "True" or "False", which is lowered to match script literals.
            builder.AppendLine($"{compartmentModelName}.Compartments[{i}].IsDeckTank = {isDeckTank.ToString().ToLower()};");
            return builder.ToString();
        }
        return string.Empty;
    }
}
