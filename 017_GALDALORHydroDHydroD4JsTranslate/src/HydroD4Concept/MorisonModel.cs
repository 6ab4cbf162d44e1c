/*
 * Converts a MorisonModel constructor call from the old script into new-workspace script lines,
 * and records the links that other translations read from the shared Translator state. The
 * constructor translation first obtains an element model file path for the connectivity and
 * registers the concept in both the hydro-model and workspace maps. It then loads the referenced
 * model and emits one Sections entry per section property found in it. Each entry is resolved
 * against the section-number and section-name maps held on Translator.HydroModel. A separate line
 * translator handles the model's translation vector.
 */
using System.Collections.Generic;
using System.Text;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons.Utility;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class MorisonModel : H4ConceptBase
    {
        public MorisonModel() : base()
        {
            LineTranslators.Add("setModelTranslation", TranslatePropertySetModelTranslation);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Expects at least three parameters, in the order hydro model, Morison model
            // connectivity, model name, each trimmed of surrounding whitespace; fewer would make
            // the array access throw IndexOutOfRangeException.
            string[] parameters = GetParameters(dataInfo);

            string hydroModelName = parameters[0].Trim();

            string morisonModelConnectivity = parameters[1].Trim();

            string modelName = parameters[2].Trim();

            StringBuilder sb = new StringBuilder();
            // The returned path is used twice: as the map value and in the ElementModel
            // DeferredReference written below. sb is passed in so the helper can write into the
            // same output.
            string elementModelFilePath = TranslateToElementModelConstructor(sb, conceptName, morisonModelConnectivity, modelName, cleanJsFilePath, workspaceFolderPath);
            Translator.HydroModel.MorisonModelToElementModelDictionary.Add(conceptName, elementModelFilePath);

            Translator.Workspace.HydroModelToMorisonModelDictionary.Add(hydroModelName, conceptName);

            sb.AppendLine($"{hydroModelName} = Reference(\"/Workspace/HydroModels/{hydroModelName}\");");
            sb.AppendLine($"{conceptName} = new MorisonModel({hydroModelName}, \"{conceptName}\");");
            sb.AppendLine($"{conceptName}.ElementModel = DeferredReference(\"/Workspace/Models/{elementModelFilePath}\");");


            // Strips the first and last character of the model name. For example, a quoted "Hull"
            // of length 6 gives Substring(1, 4) = Hull. The name needs at least two characters or
            // Substring throws.
            SuperElementModel rootModel = Translator.GetModel(modelName.Substring(1, modelName.Length - 2), cleanJsFilePath);
            // When the model cannot be loaded, no Sections lines are written at all. The warning
            // comment goes into the script only if some section mapping exists, so a model with no
            // mapped sections is skipped silently.
            if (rootModel == null)
            {
                if (Translator.HydroModel.SectionNumberToMorisonSectionDict.Count +
                    Translator.HydroModel.SectionNameToMorisonSectionDict.Count > 0)
                {
                    sb.AppendLine($"// {modelName} cannot be loaded. MorisonSection cannot be translated.");
                }

                return sb.ToString();
           }

            // Clearing first keeps each Sections[i] index below equal to the loop index, because
            // every iteration adds exactly one entry.
            sb.AppendLine($"{conceptName}.Sections.Clear();");
            sb.AppendLine("//");
            List<MorisonSectionProperties> sectionProperties =
                GALDALOR.HydroD.HydroModeling.MorisonModel.GetSectionPropertiesList(rootModel, false);
            for (int i = 0; i < sectionProperties.Count; i++)
            {
                MorisonSectionProperties sectionProperty = sectionProperties[i];


                string key;
                // Unnamed sections are looked up by the string form of their number and named ones
                // by their name; a miss leaves key null.
                if (string.IsNullOrEmpty(sectionProperty.SectionName))
                {
                    Translator.HydroModel.SectionNumberToMorisonSectionDict.TryGetValue(sectionProperty.SectionNumber.ToString(), out key);
                }
                else
                {
                    Translator.HydroModel.SectionNameToMorisonSectionDict.TryGetValue(sectionProperty.SectionName, out key);
                }

                sb.AppendLine($"{conceptName}.Sections.Add(new MorisonSectionProperties());");
                sb.AppendLine($"{conceptName}.Sections[{i}].Visible = true;");

                // With no mapped property, the section is emitted as drag-only with a null 2D
                // property and no sub-element count line.
                if (string.IsNullOrEmpty(key))
                {
                    sb.AppendLine($"{conceptName}.Sections[{i}].DragOnly = true;");
                    sb.AppendLine($"{conceptName}.Sections[{i}].Morison2DProperty = null;");
                }
                else
                {
                    bool isDrySection;
                    // A key absent from the dry-section map leaves isDrySection false, so the
                    // section is treated as wet.
                    Translator.HydroModel.SectionNameToDrySection.TryGetValue(key, out isDrySection);
                    if (isDrySection)
                    {
                        sb.AppendLine($"{conceptName}.Sections[{i}].DragOnly = true;");
                        sb.AppendLine($"{conceptName}.Sections[{i}].Morison2DProperty = null;");
                    }
                    else
                    {
                        sb.AppendLine($"{conceptName}.Sections[{i}].DragOnly = false;");
                        // Wet sections reference the 2D property by key under the container name
                        // that TypeToContainerMap gives for Morison2DProperty.
                        sb.AppendLine($"{conceptName}.Sections[{i}].Morison2DProperty = DeferredReference(\"/Workspace/Properties/{Translator.Workspace.TypeToContainerMap["Morison2DProperty"].DefaultName}/{key}\");");
                    }

                    int noSubElements;
                    // This line is written for dry and wet sections alike; a key without a
                    // recorded count yields 0.
                    Translator.HydroModel.Morison2DPropertiesToNumberOfSubElements.TryGetValue(key, out noSubElements);
                    sb.AppendLine($"{conceptName}.Sections[{i}].NoSubElements = {noSubElements};");
                }
            }

            return sb.ToString();
        }

        private string TranslatePropertySetModelTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // Turns each vector constructor into a Direction3D construction. For example,
            // Vector3d(0, 0, -5) becomes new Direction3D(0, 0, -5), and every occurrence in the
            // text is replaced.
            string cotText = dataInfo.Replace("Vector3d", "new Direction3D");
            
            // The rewritten text is kept per concept name in the workspace, as well as being
            // emitted here.
            Translator.Workspace.MorisonModelToItsTranslationDictionary.Add(conceptName, cotText);

            sb.AppendLine($"{conceptName}.Translation = {cotText};");

            return sb.ToString();
        }
    }
}
