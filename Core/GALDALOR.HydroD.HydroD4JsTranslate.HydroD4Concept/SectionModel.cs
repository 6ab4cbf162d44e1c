/*
 * Translates a section model concept. The constructor emits a SectionModel and a PatchesFolder,
 * records the section model as its hydro model's section model and as the workspace's current
 * section model, and resets its patch count. Property handlers write baseline and AP/FP positions
 * onto the hydro model concept and keep XZ symmetry for the later PanelModel line. File type and
 * .pln reading are reported as not supported.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

using System.Text;

/// <summary>
/// Implements translation of sections to Panel Modeler sectioncs.
/// </summary>
public class SectionModel : H4ConceptBase {
    /// <summary>
    /// Target of the BaselineZ, APx and FPx lines; set by TranslateConstructor, so those lines must
    /// come after it.
    /// </summary>
    private string hydroModelConceptName;

    /// <summary>
    /// Initializes a new instance of the <see cref="SectionModel"/> class.
    /// </summary>
    public SectionModel() {
        LineTranslators.Add("setFileName", TranslateProperty_setFileName);
        LineTranslators.Add("setFileType", TranslateProperty_setFileType);
        LineTranslators.Add("setXZSymmetry", TranslateProperty_setXZSymmetry);
        LineTranslators.Add("setBaselineZPos", TranslateProperty_setBaselineZPos);
        LineTranslators.Add("setAPXPos", TranslateProperty_setAPXPos);
        LineTranslators.Add("setFPXPos", TranslateProperty_setFPXPos);
        LineTranslators.Add("readPlnFile", TranslateProperty_readPlnFile);
    }

    /// <summary>
    /// Translates the constructor for a section.
    /// </summary>
    /// <returns>The full constructor call.</returns>
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        string[] parameters = GetParameters(dataInfo);
        string hydromodel = parameters[0].Trim();
        this.hydroModelConceptName = hydromodel;
        Translator.Workspace.HydroModelToSectionModelDictionary[hydromodel] = conceptName;

        StringBuilder sb = new StringBuilder();
        // Both placeholders use the concept name; "SectionModel1" gives SectionModel1 = new
        // SectionModel(Models, "SectionModel1");.
        string conceptConstructorCall = string.Format("{0} = new SectionModel(Models, \"{0}\");", conceptName);
        sb.AppendLine(conceptConstructorCall);

        // Every section model gets a folder named "PatchesFolder1".
        sb.AppendLine($"PatchesFolder1 = new PatchesFolder({conceptName}, \"PatchesFolder1\");");

        // Overwritten by each section model, so later patch commands from SectionHullMesh go to
        // the most recent one.
        Translator.Workspace.SectionModelName = conceptName;
        Translator.Workspace.NumberOfSectionPatchesAddedToSectionModelDict[conceptName] = 0;

        return sb.ToString();
    }

    private string TranslateProperty_setFileName(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        // Quotes are removed from the first parameter before the path is resolved against the
        // clean JS file and workspace folders.
        string filePath = Translator.GetTranslatedFilePath(GetParameters(dataInfo)[0].Trim().Replace("\"", string.Empty), cleanJsFilePath, workspaceFolderPath);

        StringBuilder sb = new StringBuilder();
        string line = conceptName + ".FileName = \"" + filePath + "\";";
        sb.AppendLine(line);
        return sb.ToString();
    }

    private string TranslateProperty_setFileType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        this.AddNotSupportedInfo("setFileType()", "Setting of file type is not supported.");
        return string.Empty;
    }

    private string TranslateProperty_setBaselineZPos(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        StringBuilder sb = new StringBuilder();
        // dataInfo goes through UnitTranslator, as APx and FPx do.
        sb.AppendLine($"{this.hydroModelConceptName}.BaselineZ = {UnitTranslator.Translate(dataInfo)};");
        return sb.ToString();
    }

    private string TranslateProperty_readPlnFile(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        this.AddNotSupportedInfo("readPlnFile()", "Read pln file command is not supported.");
        return string.Empty;
    }

    private string TranslateProperty_setFPXPos(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"{this.hydroModelConceptName}.FPx = {UnitTranslator.Translate(dataInfo)};");
        // Besides emitting the line, the first item of GetValueUnit's result is kept on the
        // translator's hydro model as FpX; setAPXPos does the same for ApX.
        Translator.HydroModel.FpX = GetValueUnit(dataInfo).Item1;
        return sb.ToString();
    }

    private string TranslateProperty_setAPXPos(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"{this.hydroModelConceptName}.APx = {UnitTranslator.Translate(dataInfo)};");
        Translator.HydroModel.ApX = GetValueUnit(dataInfo).Item1;
        return sb.ToString();
    }

    private string TranslateProperty_setXZSymmetry(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
        // Keyed by the current section model name, not conceptName. Nothing is emitted here; the
        // trimmed text is written later as SymmetryXZ on the panel model.
        Translator.Workspace.SectionModelToIsXzSymmetryEnabledDictionary[Translator.Workspace.SectionModelName] = dataInfo.Trim();
        return string.Empty;
    }
}
