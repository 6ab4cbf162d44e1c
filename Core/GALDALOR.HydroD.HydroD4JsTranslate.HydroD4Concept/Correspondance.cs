/*
 * The constructor emits a Correspondence created on the named panel model and resets the row
 * counter. Each elementToPlate or conceptToPlate line then emits an Add of a CorrespondenceItem,
 * assigns that row's fields and advances the counter. elementToPlate copies its four parameters
 * verbatim. conceptToPlate looks the concept name up in the workspace's pressure area and Morison
 * 3D element registries to get the element number. emptyConcept is recognised but produces
 * nothing.
 */
using GALDALOR.HydroD.Analysis.Wadam;
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

/// <summary>
/// Builds a correspondence table. The index counts the rows added since the last constructor, so
/// row lines must follow their own constructor.
/// </summary>
public class Correspondance : H4ConceptBase
{
    /// <summary>
    /// Holds the row number of the next table entry. For example, after a constructor the first row
    /// line writes row 0 and the second writes row 1.
    /// </summary>
    private int index;

    public Correspondance()
    {
        LineTranslators.Add("elementToPlate", TranslateMethod_elementToPlate);
        LineTranslators.Add("conceptToPlate", TranslateMethod_conceptToPlate);
        LineTranslators.Add("emptyConcept", TranslateMethod_emptyConcept);
    }

    /// <summary>
    /// The line is recognised so that it is accepted, but it emits nothing and leaves the counter
    /// unchanged.
    /// </summary>
    private string TranslateMethod_emptyConcept(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        return string.Empty;
    }

    private string TranslateMethod_conceptToPlate(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        // The parameters are the element concept name, the hierarchy reference number and the
        // panel generator index. The last two are written without conversion.
        var parameters = GetParameters(dataInfo);
        var conceptNameInput = parameters[0].Trim();
        var hierarchyReferenceNumber = parameters[1].Trim();
        var panelGeneratorIndex = parameters[2].Trim();

        // The row is appended first so that the indexed assignments below address it.
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}.Add({nameof(CorrespondenceItem)}());");       

        // The element number is taken from whichever registry knows the name, pressure area
        // elements checked first. The sub-element number is left null.
        int morisonNumber = -1;
        if(Translator.Workspace.PressureAreaElements.TryGetValue(conceptNameInput, out var pressureAreaElementNumber))
        {
            // The concept name itself is assigned as a reference to the element, and its number
            // comes from the registry value.
            builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.PressureAreaElement)} = {conceptNameInput};");          
            // The initial -1 never reaches the output, because both matching branches overwrite it
            // and the remaining branch throws.
            morisonNumber = pressureAreaElementNumber;
        } 
        else if (Translator.Workspace.Morison3DElements.TryGetValue(conceptNameInput, out var morisonModelElementNumber))
        {
            builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.Morison3DElement)} = {conceptNameInput};");
            morisonNumber = morisonModelElementNumber;
        } 
        else 
        {
            // A name found in neither registry stops the translation.
            throw new ArgumentException("PressureAreaElement or Morison3DElement in correspondence does not exist.");
        }

        // Both element kinds put their registry number into the same Morison model element number
        // field.
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.MorisonModelElementNumber)} = {morisonNumber};");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.MorisonModelSubElementNumber)} = null;");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.HierarchyReferenceNumber)} = {hierarchyReferenceNumber};");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.PanelModelElementNumber)} = {panelGeneratorIndex};");
        // When the name is unknown, the throw comes before this line, so the counter does not
        // advance and the partly built local text is discarded.
        index++;

        return builder.ToString();
    }

    private string TranslateMethod_elementToPlate(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder();
        // The four parameters are the Morison element number, the sub-element number, the
        // hierarchy reference number and the panel generator index, and all are written verbatim.
        // Unlike conceptToPlate, the sub-element number is set from the input here.
        var parameters = GetParameters(dataInfo);
        var morisonModelElementNumber = parameters[0].Trim();
        var morisonModelSubElementNumber = parameters[1].Trim();
        var hierarchyReferenceNumber = parameters[2].Trim();
        var panelGeneratorIndex = parameters[3].Trim();

        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}.Add({nameof(CorrespondenceItem)}());");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.MorisonModelElementNumber)} = {morisonModelElementNumber};");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.MorisonModelSubElementNumber)} = {morisonModelSubElementNumber};");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.HierarchyReferenceNumber)} = {hierarchyReferenceNumber};");
        builder.AppendLine($"{conceptName}.{nameof(Correspondence.Properties.CorrespondenceTable)}[{index}].{nameof(CorrespondenceItem.Properties.PanelModelElementNumber)} = {panelGeneratorIndex};");
        index++;

        return builder.ToString();
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Each new correspondence starts its table at row 0.
        index = 0;
        // The first parameter names the panel model that the new correspondence is built on, and
        // the concept name is passed in quotes as its display name.
        var paneModelName = GetParameters(dataInfo)[0].Trim();
        StringBuilder builder = new StringBuilder();
        builder.AppendLine($"{conceptName} = new {nameof(Correspondence)}({paneModelName}, \"{conceptName}\");");
        return builder.ToString();
    }
}
