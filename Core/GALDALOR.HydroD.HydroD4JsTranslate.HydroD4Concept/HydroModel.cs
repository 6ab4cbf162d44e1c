/*
 * Starts the translation of a hydro model. The constructor replaces Translator.HydroModel with
 * fresh intermediate data, emits the HydroModel under the workspace HydroModels folder with an
 * Openings object named by GetOpeningsName, and records whether the model is fixed. The registered
 * setters then emit property assignments. The AP and FP setters also store their numeric values on
 * Translator.HydroModel, so they must follow the constructor of the same model.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class HydroModel : H4ConceptBase
    {
        public HydroModel()
        {
            LineTranslators.Add("setColumnStabilized", TranslateMethod_setColumnStabilized);
            LineTranslators.Add("setBaselineZPos", TranslateMethod_setBaselineZPos);
            LineTranslators.Add("setAPXPos", TranslateMethod_setAPXPos);
            LineTranslators.Add("setFPXPos", TranslateMethod_setFPXPos);
        }

        /// <summary>
        /// Shared naming rule for the openings object, for example "Openings_Hull" for a model
        /// named Hull.
        /// </summary>
        public static string GetOpeningsName(string hydroModelName)
        {
            return "Openings_" + hydroModelName;
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Data stored on Translator.HydroModel afterwards, such as the damping-sheet map and
            // ApX/FpX, belongs to this model until the next model's constructor replaces it.
            Translator.HydroModel = new HydroModelIntermediateData();  // New HydroModel is registered

            var sb = new StringBuilder();

            const string modelsFloderVariableName = "HydroModels";

            sb.AppendLine($"{modelsFloderVariableName} = Reference(\"/Workspace/HydroModels\");");
            var ctorCall1 = string.Format("{0} = new HydroModel({1}, \"{0}\");", conceptName, modelsFloderVariableName);
            sb.AppendLine(ctorCall1);
            var ctorCall2 = string.Format("{0} = new Openings({1}, \"{0}\");", GetOpeningsName(conceptName), conceptName);
            sb.AppendLine(ctorCall2);

            // Only the exact text "HydroModelFixed" marks the model as fixed; any other value
            // stores false, and it overwrites an earlier entry with the same name.
            Translator.Workspace.HydroModelToIsFixedStructureDict[conceptName] = dataInfo.Equals("HydroModelFixed");

            return sb.ToString();
        }


        // ===== begin properties
        private string TranslateMethod_setColumnStabilized(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            // According to HydroD 5 requirement
            // The hydro model is not a column stabilized unit above, but it has been set to true by HydroD 4.10.
            string line = conceptName + ".MobileOffshoreDrillingUnitType = MobileOffshoreDrillingUnitType.ColumnStabilizedUnit;";
            // Only the exact text "false" gives None; "true" or any other value keeps
            // ColumnStabilizedUnit.
            if (dataInfo.Equals("false"))
            {
                line = conceptName + ".MobileOffshoreDrillingUnitType = MobileOffshoreDrillingUnitType.None;";
            }
            sb.AppendLine(line);

            return sb.ToString();
        }

        private string TranslateMethod_setBaselineZPos(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            // The value is copied verbatim, unlike APx and FPx, which go through UnitTranslator.
            var line = conceptName + ".BaselineZ = " + dataInfo + ";";

            sb.AppendLine(line);

            return sb.ToString();
        }
        private string TranslateMethod_setAPXPos(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            var line = conceptName + ".APx = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(line);

            // The script gets the unit-translated text, while ApX keeps only the value part that
            // GetValueUnit returns as Item1; FPx below works the same way.
            var tuple = GetValueUnit(dataInfo);
            Translator.HydroModel.ApX = tuple.Item1;

            return sb.ToString();
        }

        private string TranslateMethod_setFPXPos(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            var line = conceptName + ".FPx = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(line);

            var tuple = GetValueUnit(dataInfo);
            Translator.HydroModel.FpX = tuple.Item1;

            return sb.ToString();
        }
    }
}
