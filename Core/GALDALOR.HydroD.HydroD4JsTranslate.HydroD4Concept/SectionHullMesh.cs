/*
 * Translates a section-hull-mesh concept from the JS script into commands that build an
 * ElementModel meshed from a section model. The constructor registers one handler per script
 * method in LineTranslators, and each handler returns the text to emit for that line.
 * TranslateConstructor emits the ElementModel creation, clears the collected include flags and
 * records the section-to-element and concept-to-hydro-model links in the shared Translator
 * workspace. Each setPatchSettings call appends an include flag, which regenerateGeometry replays
 * by position, so patch settings must come before regenerateGeometry. FinalizeTranslation then
 * emits a PanelModel for the hydro model, but only if that hydro model has none yet.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

using System.Collections.Generic;
using System.Linq;
using System.Text;

using GALDALOR.HydroD.HydroModeling;

/// <summary>
/// Implements translation of sections to Panel Modeler sections
/// </summary>
public class SectionHullMesh : H4ConceptBase {
    /// <summary>
    /// Set by TranslateConstructor and read by FinalizeTranslation to find the owning hydro model,
    /// so it always holds the section model from the latest constructor call on this instance.
    /// </summary>
    private string sectionModelConceptName;
    /// <summary>
    /// Include values in the order setPatchSettings received them; entry j becomes
    /// MeshSettings[j].Include when regenerateGeometry runs.
    /// </summary>
    private readonly List<string> sectionModelIncludeList = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="SectionHullMesh"/> class.
    /// </summary>
    public SectionHullMesh() {
        LineTranslators.Add("setPatchSettings", TranslateProperty_setPatchSettings);
        LineTranslators.Add("regenerateGeometry", TranslateProperty_regenerateGeometry);
        LineTranslators.Add("setZWaterline", TranslateProperty_setZWaterline);
        LineTranslators.Add("setTrim", TranslateProperty_setTrim);
        LineTranslators.Add("setHeel", TranslateProperty_setHeel);
        LineTranslators.Add("setRequiredAspectRatio", TranslateProperty_setRequiredAspectRatio);
    }

    /// <summary>
    /// Translates the constructor for a section.
    /// </summary>
    /// <returns>The full constructor call.</returns>
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        // Cleared per concept so include flags from an earlier section hull mesh handled by this
        // instance do not reach this one's regenerateGeometry.
        this.sectionModelIncludeList.Clear();

        string[] parameters = GetParameters(dataInfo);
        string sectionModel = parameters[0].Trim();
        this.sectionModelConceptName = sectionModel;

        // Update key-value pair with Section Model name = element model name
        Translator.Workspace.SectionModelToElementModelDictionary[sectionModel] = conceptName;

        // Map hydromodel to section model
        string hydroModel= Translator.Workspace.HydroModelToSectionModelDictionary.First(h => h.Value == sectionModel)  .Key;
        // The First lookup above throws when no hydro model maps to this section model, so the
        // SectionModel constructor, which fills that dictionary, must already have been
        // translated.
        Translator.HydroModel.SectionHullMeshToHydroModel[conceptName] = hydroModel;

      // With conceptName "ElementModel1" and section model "SectionModel1", this emits the
      // creation line, the SectionHullMesh source type and "ElementModel1.SectionModel =
      // SectionModel1;".
      StringBuilder sb2 = new StringBuilder();
        sb2.AppendLine($"{conceptName} = new ElementModel(Models, \"{conceptName}\");");
        sb2.AppendLine($"{conceptName}.SourceType = ElementModelSourceType.{ElementModelSourceType.SectionHullMesh};");
        sb2.AppendLine($"{conceptName}.SectionModel = {sectionModel};");
        return sb2.ToString();
    }

    /// <summary>
    /// Translates the finalization of the translation of the activity.
    /// </summary>
    /// <param name="conceptName">The activity concept name.</param>
    /// <param name="dataInfo">The original file data info stripped of comments.</param>
    /// <param name="cleanJsFilePath">File path for the clean js file.</param>
    /// <param name="workspaceFolderPath">File path for the workspace folder.</param>
    /// <returns>The finalization part of the translation.</returns>
    public override string FinalizeTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
      StringBuilder sb = new StringBuilder();
       // The name is null when no hydro model points at the section model, and then nothing is
       // emitted.
       string hydroModelName = this.GetHydroDModelNameFromSectionName(this.sectionModelConceptName);
            if (!string.IsNullOrEmpty(hydroModelName)) {
                this.EnsurePanelModelAssociatedWithHydroModel(hydroModelName, out string panelModelCommand);
                sb.Append(panelModelCommand);
            }
            return sb.ToString();
    }
    /// <summary>
    /// Emits the read of mesh settings, then one Include override per collected patch, then
    /// GenerateMesh. For example, includes "true" then "false" give MeshSettings[0].Include = true
    /// and MeshSettings[1].Include = false.
    /// </summary>
    private string TranslateProperty_regenerateGeometry(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"{conceptName}.ReadMeshSettingsFromSectionModel();");
        for (int j = 0; j < this.sectionModelIncludeList.Count; j++) {
            sb.AppendLine($"{conceptName}.MeshSettings[{j}].Include = {this.sectionModelIncludeList[j]};");
        }
        sb.AppendLine($"{conceptName}.GenerateMesh();");
        return sb.ToString();
    }

    private static string TranslateProperty_setZWaterline(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        // dataInfo is copied untrimmed as the right-hand side, so "2.5 m" yields "X.DZ = 2.5 m;".
        // The trim, heel and aspect-ratio handlers below do the same.
        return $"{conceptName}.DZ = {dataInfo};{System.Environment.NewLine}";
    }

    private static string TranslateProperty_setTrim(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        return $"{conceptName}.Trim = {dataInfo};{System.Environment.NewLine}";
    }

    private static string TranslateProperty_setHeel(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        return $"{conceptName}.Heel = {dataInfo};{System.Environment.NewLine}";
    }

    private static string TranslateProperty_setRequiredAspectRatio(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        return $"{conceptName}.MinimumAspectRatio = {dataInfo};{System.Environment.NewLine}";
    }

    /// <summary>
    /// Handles two layouts. Seven parameters are patch, across, along, growth across, growth along,
    /// intersection and include. Otherwise parameters 0 to 4 are patch, across, along, intersection
    /// and include, and both growths default to "1".
    /// </summary>
    private string TranslateProperty_setPatchSettings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        string[] parameters = GetParameters(dataInfo);
        string patchNumber = parameters[0].Trim();
        string elementsAcross = parameters[1].Trim();
        string elementsAlong = parameters[2].Trim();
        string growthAlongNew;
        string growthAcrossNew;
        bool intersection = true;
        string include = "true";
        if (parameters.Length == 7) {
            growthAcrossNew = parameters[3].Trim();
            growthAlongNew = parameters[4].Trim();
            // Only the exact, case-sensitive token "BowSternIntersection" turns curve intersection
            // on.
            intersection = parameters[5].Trim().Equals("BowSternIntersection");
            include = parameters[6].Trim();
        }
        else {
            intersection = parameters[3].Trim().Equals("BowSternIntersection");
            include = parameters[4].Trim();
            growthAlongNew = "1";
            growthAcrossNew = "1";
        }

        // The include flag is not emitted here; it is only stored for regenerateGeometry.
        this.sectionModelIncludeList.Add(include);
        // Commands go to the workspace's current section model, the one set by the latest
        // SectionModel constructor, not to the section model given to this concept's constructor.
        var sectionModelName = Translator.Workspace.SectionModelName;
        // The script's patch number is mapped through the workspace to the integer index used in
        // PatchMeshes[...].
        int patchNumberInt = Translator.Workspace.SectionPatchNumberToPatchName[patchNumber];
        StringBuilder sb1 = new StringBuilder();
        sb1.AppendLine($"{sectionModelName}.PatchMeshes[{patchNumberInt}].ElementsAlong = {elementsAlong};");
        sb1.AppendLine($"{sectionModelName}.PatchMeshes[{patchNumberInt}].ElementsAcross = {elementsAcross};");
        sb1.AppendLine($"{sectionModelName}.PatchMeshes[{patchNumberInt}].GrowthAlong = {growthAlongNew};");
        sb1.AppendLine($"{sectionModelName}.PatchMeshes[{patchNumberInt}].GrowthAcross = {growthAcrossNew};");
        // bool.ToString gives "True" or "False"; lowering it yields the script literals true and
        // false.
        sb1.AppendLine($"{sectionModelName}.PatchMeshes[{patchNumberInt}].CurveIntersection = {intersection.ToString().ToLower()};");
        return sb1.ToString();
    }

    private string TranslateProperty_setFileName(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        // Quotes are stripped from the first parameter before the path is resolved against the
        // clean JS file and workspace folders.
        string filePath = Translator.GetTranslatedFilePath(GetParameters(dataInfo)[0].Trim().Replace("\"", string.Empty), cleanJsFilePath, workspaceFolderPath);

        StringBuilder sb = new StringBuilder();
        string line = conceptName + ".FileName = \"" + filePath + "\";";
        sb.AppendLine(line);
        return sb.ToString();
    }

    private string TranslateProperty_setZXSymmetry(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        // The first parameter is emitted verbatim as the IsSymmetric value.
        string symmetric = GetParameters(dataInfo)[0].Trim();
        StringBuilder sb = new StringBuilder();
        string line = conceptName + ".IsSymmetric = " + symmetric + ";";
        sb.AppendLine(line);
        return sb.ToString();
    }

    public string GetHydroDModelNameFromSectionName(string sectionName) {
        // Reverse lookup over hydro-model-to-section-model pairs: it returns the first key whose
        // value matches, or null when none does.
        return Translator.Workspace.HydroModelToSectionModelDictionary.Where(kvp => kvp.Value == sectionName).Select(kvp => kvp.Key).FirstOrDefault();
    }

    /// <summary>
    /// Emits nothing unless the hydro model has no panel model yet and both its section model and
    /// that section's element model are known. Registering the new name in two dictionaries makes a
    /// second call for the same hydro model emit nothing.
    /// </summary>
    private void EnsurePanelModelAssociatedWithHydroModel(string hydroModel, out string panelModelConceptCommand) {
        panelModelConceptCommand = string.Empty;
        if (!Translator.Workspace.HydroModelToPanelModelDictionary.TryGetValue(hydroModel, out _) && Translator.Workspace.HydroModelToSectionModelDictionary.TryGetValue(hydroModel, out string sectionModel) &&
            Translator.Workspace.SectionModelToElementModelDictionary.TryGetValue(sectionModel, out string elementModel)) {
            // The panel models are numbered in the order their hydro models are handled here,
            // starting with "PanelModel1".
            string panelModelName = $"PanelModel{Translator.Workspace.HydroModelToPanelModelDictionary.Count + 1}";
            Translator.Workspace.HydroModelToPanelModelDictionary[hydroModel] = panelModelName;
            Translator.Workspace.ElementModelToPanelModel[elementModel] = panelModelName;
            // The SymmetryXZ line is added only when SectionModel's setXZSymmetry stored a value
            // for this section model, and that text is written as is.
            bool isXzSymmetryEnabled = Translator.Workspace.SectionModelToIsXzSymmetryEnabledDictionary.TryGetValue(sectionModel, out string isXzSymmetryEnabledAsString);
            panelModelConceptCommand = $"{panelModelName} = new PanelModel" +
                                       $"({hydroModel}, \"{panelModelName}\");{System.Environment.NewLine}" +
                                       $"{(isXzSymmetryEnabled ? $"{panelModelName}.SymmetryXZ = {isXzSymmetryEnabledAsString};{System.Environment.NewLine}" : string.Empty)}" +
                                       $"{panelModelName}.ElementModel = {elementModel};{System.Environment.NewLine}";
        }
    }
}
