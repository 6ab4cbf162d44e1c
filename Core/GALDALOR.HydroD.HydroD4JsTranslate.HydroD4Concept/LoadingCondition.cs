/*
 * Translates LoadingCondition script calls into new LoadingCondition objects and property
 * assignments. The constructor translation records the hydro model and the waterline, trim and
 * heel values for each condition in workspace maps, and resets the compartment content index. It
 * assigns a location only when exactly one has been registered so far. Three line translators map
 * the boolean setByDraft, addDampingMatricesToWadam and interpolateDampingMatrices calls onto enum
 * assignments or a not-supported note.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class LoadingCondition : H4ConceptBase
    {
        public LoadingCondition() : base()
        {
            LineTranslators.Add("setByDraft", TranslateMethod_setByDraft);
            LineTranslators.Add("addDampingMatricesToWadam", TranslateMethod_addDampingMatricesToWadam);
            LineTranslators.Add("interpolateDampingMatrices", TranslateMethod_interpolateDampingMatrices);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Parameters are read in the order hydro model, waterline Z, heel angle, trim angle,
            // so at least four are needed.
            string[] parameters = GetParameters(dataInfo);
            string hydroModelName = parameters[0].Trim();
            string waterlineZ = parameters[1].Trim();
            string heelAngle = parameters[2].Trim();
            string trimAngle = parameters[3].Trim();

            // This index is reset for every loading condition translated, so no value from a
            // previous condition carries into this one.
            Translator.HydroModel.CompartmentContentIndex = -1;

            // Indexer assignment means a repeated concept name overwrites its earlier entry
            // instead of failing.
            Translator.Workspace.LoadingConditionToHydroModelDictionary[conceptName] = hydroModelName;
            // The tuple order is waterline, trim, heel, which differs from the parameter order, so
            // readers of this map must take trim as the second item and heel as the third.
            Translator.Workspace.LoadingConditionToWaterLineZAndTrimAngleDictionary[conceptName] = (waterlineZ, trimAngle, heelAngle);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{conceptName} = new LoadingCondition({hydroModelName}, \"{conceptName}\");");

            // Only locations already added to LocationNameList are counted. With none, neither a
            // Location line nor the explanatory note is written.
            if (Translator.Workspace.LocationNameList.Count == 1)
            {
                sb.AppendLine($"{conceptName}.Location = DeferredReference(\"/Workspace/Environment/{Translator.Workspace.LocationNameList[0]}\");");
            }
            else if (Translator.Workspace.LocationNameList.Count > 1)
            {
                sb.AppendLine("// If there is only one location in the workspace, it would be used for all loading conditions.");
                sb.AppendLine("// If there are more than one location in the workspace, the location property of loading conditions would not be assigned automatically.");
                sb.AppendLine("// In such case, please assign the location property manually after importing.");
            }

            sb.AppendLine($"{conceptName}.WaterLineZ = {waterlineZ};");
            sb.AppendLine($"{conceptName}.HeelAngle = {heelAngle};");
            sb.AppendLine($"{conceptName}.TrimAngle = {trimAngle};");

            return sb.ToString();
        }

        public string TranslateMethod_setByDraft(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            string translatedString;
            // Only the exact text "true" selects Drafts; anything else, including "True" or "
            // true", selects WaterlineTrim.
            if (dataInfo.Equals("true"))
            {
                translatedString = conceptName + ".LoadingConditionType = LoadingConditionType.Drafts;";
            }
            else
            {
                translatedString = conceptName + ".LoadingConditionType = LoadingConditionType.WaterlineTrim;";
            }
            sb.AppendLine(translatedString);

            return sb.ToString();
        }

        public string TranslateMethod_addDampingMatricesToWadam(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            // As with setByDraft, only an exact "true" gives AddTo and every other value gives
            // Overwrite.
            if (dataInfo.Equals("true"))
            {
                sb.AppendLine($"{conceptName}.AdditionalMatricesUsage = AdditionalMatricesUsage.AddTo;");
            }
            else
            {
                sb.AppendLine($"{conceptName}.AdditionalMatricesUsage = AdditionalMatricesUsage.Overwrite;");
            }
            
            return sb.ToString();
        }
        public string TranslateMethod_interpolateDampingMatrices(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Nothing is emitted either way. A true value is only recorded as unsupported, and
            // false needs no action.
            if (dataInfo.Equals("true"))
            {
                AddNotSupportedInfo($"LoadingCondition->interpolateDampingMatrices(true)",
                    "Damping matrices interpolation is no longer supported");
            }

            return string.Empty;
        }
    }
}
