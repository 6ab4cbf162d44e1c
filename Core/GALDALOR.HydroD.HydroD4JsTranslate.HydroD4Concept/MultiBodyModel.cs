/*
 * Builds script for a multi-body model, with one Body for each regular addBody line. The
 * constructor emits the model. clearBodies and addBody share the workspace-wide
 * NumberOfMultiBodyBodies counter, which drives the body names Body1, Body2 and so on, and which
 * clearBodies resets. addBody also fills workspace maps from model to hydro model and from hydro
 * model to loading condition, and may hand a loading condition's second-order surface over to the
 * model. Once an InternalLid or DampingSurface line deletes the model, the isDeleted flag makes
 * later addBody lines emit nothing.
 */
using System.Text;
using String=System.String;
using System;
using System.Linq;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class MultiBodyModel : H4ConceptBase
    {
        /// <summary>
        /// Set by addBody when it emits Delete for the model, and cleared only in
        /// TranslateConstructor.
        /// </summary>
        private bool isDeleted = false;

        public MultiBodyModel()
        {
            LineTranslators.Add("clearBodies", TranslateProperty_clearBodies);
            LineTranslators.Add("addBody", TranslateProperty_addBody);
        }

        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            isDeleted = false;

            StringBuilder createScripts = new StringBuilder();
            string createScript = $"{conceptName} = new MultiBodyModel(HydroModels, \"{conceptName}\");";
            createScripts.AppendLine(createScript);

            return createScripts.ToString();
        }

        private string TranslateProperty_clearBodies(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Resetting the counter restarts body numbering, so the next addBody creates Body1
            // again.
            Translator.Workspace.NumberOfMultiBodyBodies = 0;
            
            StringBuilder createScripts = new StringBuilder();
            string createScript = $"{conceptName}.Bodies.Clear()";
            createScripts.AppendLine(createScript);
            return createScripts.ToString();
        }

        private string TranslateProperty_addBody(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (isDeleted)
            {
                return string.Empty; 
            }

            string[] parameters = GetParameters(dataInfo);

            // The expected order is loading condition, translation X, translation Y, rotation Z
            // and an optional body type. A line with exactly four parameters is treated as a
            // regular body.
            string loadingConditionName = parameters[0].Trim();
            string translationX = parameters[1].Trim();
            string translationY = parameters[2].Trim();
            string rotationZ = parameters[3].Trim();

            string bodyType = (parameters.Length == 4) ? "RegularBody" : parameters[4].Trim();

            string hydroModelFolder = Translator.Workspace.LoadingConditionToHydroModelDictionary[loadingConditionName];

            StringBuilder createScripts = new StringBuilder();
            if (bodyType == "RegularBody")
            {
                // Only the first body's hydro model is kept for each multi-body model, and only
                // the first loading condition for each hydro model. Later bodies don't overwrite
                // these entries.
                if (!Translator.Workspace.MultiBodyModelToHydroModelDict.ContainsKey(conceptName))
                {
                     Translator.Workspace.MultiBodyModelToHydroModelDict.Add(conceptName, hydroModelFolder);
                }

                if (!Translator.Workspace.MultiBodyModelHydroModelToLoadingConditionDict.ContainsKey(hydroModelFolder))
                {
                    Translator.Workspace.MultiBodyModelHydroModelToLoadingConditionDict.Add(hydroModelFolder, loadingConditionName);
                }

                // The increment happens before the read. After clearBodies the counter is 0, so
                // the first body gets number 1 and the name Body1.
                int bodyNumber = ++Translator.Workspace.NumberOfMultiBodyBodies;
                string bodyName = $"Body{bodyNumber}";
                bool isFixed = Translator.Workspace.HydroModelToIsFixedStructureDict[hydroModelFolder];
                                
                createScripts.AppendLine($"{bodyName} = new Body({conceptName}, \"{bodyName}\");");
                createScripts.AppendLine($"{bodyName}.HydroModel = {hydroModelFolder};");
                createScripts.AppendLine($"{bodyName}.LoadingCondition = {loadingConditionName};");
                createScripts.AppendLine($"{bodyName}.TranslationX = {translationX};");
                createScripts.AppendLine($"{bodyName}.TranslationY= {translationY};");
                createScripts.AppendLine($"{bodyName}.RotationZ = {rotationZ};");

                if (isFixed)
                {
                    createScripts.AppendLine($"{bodyName}.Type = HydroModelType.Fixed;");
                }
                else
                {
                    createScripts.AppendLine($"{bodyName}.Type = HydroModelType.Floating;");
                }

                // This runs only for the first body. A free-surface model found for its loading
                // condition is recreated under this multi-body model, with a limitation note
                // warning that it now exists in two places.
                if (bodyNumber == 1)
                {
                    if (Translator.Workspace.LoadingConditionToSurfaceModel.TryGetValue(loadingConditionName, out string surfaceName))
                    {
                        AddLimitationInfo("MultiBodyModel->SecondOrderFreeSurfaceModel", "A SecondOrderFreeSurfaceModel has been created in both a loading condition and a multi-body model. Most probably at least one of these are incorrect. Please inspect the models carefully to see if they are correct or not.");
                        createScripts.AppendLine($"{surfaceName} = new SecondOrderFreeSurfaceModel({conceptName}, \"{surfaceName}\");");
                        if (Translator.Workspace.SurfaceModelToElementModelName.TryGetValue(surfaceName, out string elementModelName))
                        {
                            createScripts.AppendLine($"{surfaceName}.ElementModel = DeferredReference(\"/Workspace/Models/{elementModelName}\");");
                        }
                    }
                }
            }

            // A counter of 1 means exactly one regular body exists. Example: after Body1, an
            // InternalLid line leaves the counter at 1, so Delete is emitted and every later
            // addBody line returns empty. If two regular bodies came first, the same line emits
            // nothing.
            if (Translator.Workspace.NumberOfMultiBodyBodies == 1)
            {
                if (bodyType == "InternalLid" || bodyType == "DampingSurface")
                {
                    createScripts.Append($"Delete({conceptName});");
                    isDeleted = true;
                }
            }

            return createScripts.ToString();
        }
    }
}
