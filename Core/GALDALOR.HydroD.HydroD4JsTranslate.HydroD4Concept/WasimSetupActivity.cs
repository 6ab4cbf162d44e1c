/*
 * Turns an old-script Wasim setup activity into statements for the new scripting API. The
 * constructor registers one translator per old property name in LineTranslators, and each returns
 * the lines generated for that property. Most translators turn one value into one assignment.
 * setLoadingCondition is the exception: it reads and updates shared workspace dictionaries that
 * link loading conditions, hydro, section, element and panel models. The loading condition's hydro
 * model must therefore already be recorded by earlier translated concepts before this setup is
 * translated.
 */
using GALDALOR.HydroD.Analysis.Wasim;
using System;
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WasimSetupActivity : H4ConceptBase
    {
        /// <summary>
        /// Text recorded as a limitation note whenever a radialElementNumber line is met; the line
        /// itself produces no output.
        /// </summary>
        private const string LimitingInfoForRadialElementNumber = @"This option is not included in the new version of HydroD. The number of elements for the control surface
                                                                        in the radial direction will now be generated automatically.";

        /// <summary>
        /// Every synthesised panel model is assigned to this one variable name, whichever hydro
        /// model it belongs to.
        /// </summary>
        private const string PanelModelName = "PanelModel1";

        public WasimSetupActivity()
        {
            // Records the loading condition of this setup and writes the hydro model before the
            // mesh settings are read and the loading condition is set. The variable
            // loadingConditionId actually holds the hydro model ID.
            LineTranslators.Add("setLoadingCondition", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Keyed by setup name, so a second setLoadingCondition for the same setup
                // overwrites the first value.
                Translator.Workspace.WasimSetupActivityToLoadingConditionDictionary[conceptName] = dataInfo;
                // The indexer throws KeyNotFoundException if this loading condition was not
                // recorded earlier in LoadingConditionToHydroModelDictionary.
                var loadingConditionId = Translator.Workspace.LoadingConditionToHydroModelDictionary[dataInfo];

                // Stays empty when no panel model is needed, so the Append below adds nothing.
                var panelModel = string.Empty;
                // A panel model is synthesised only when the hydro model has none yet but has a
                // section model with an element model. The new panel model is registered so that
                // later setups do not create it again.
                if (!Translator.Workspace.HydroModelToPanelModelDictionary.TryGetValue(loadingConditionId, out var panelModelId) 
                    && Translator.Workspace.HydroModelToSectionModelDictionary.TryGetValue(loadingConditionId, out var sectionModelId)
                    && Translator.Workspace.SectionModelToElementModelDictionary.TryGetValue(sectionModelId, out var elementModelId))
                {
                    Translator.Workspace.HydroModelToPanelModelDictionary[loadingConditionId] = PanelModelName;

                    // The SymmetryXZ line is written only if a symmetry value was recorded for the
                    // section model; otherwise the property is left unset.
                    var isSymSet = Translator.Workspace.SectionModelToIsXzSymmetryEnabledDictionary.TryGetValue(sectionModelId, out var isSym);
                    // For hydro model HM with symmetry true and element model EM this yields three
                    // lines: PanelModel1 = new PanelModel(HM, "PanelModel1"); then
                    // PanelModel1.SymmetryXZ = True; then PanelModel1.ElementModel = EM;.
                    panelModel =
                        $"{PanelModelName} = new PanelModel({loadingConditionId}, \"{PanelModelName}\");{Environment.NewLine}" +
                        (isSymSet ? $"{PanelModelName}.SymmetryXZ = {isSym};{Environment.NewLine}" : string.Empty) +
                        $"{PanelModelName}.ElementModel = {elementModelId};{Environment.NewLine}";
                }

                var stringBuilder = new StringBuilder();

                // Records the setup's hydro model, keyed by the setup name, alongside the loading
                // condition stored above.
                Translator.Workspace.WasimSetupActivityToHydroModelDictionary[conceptName] = loadingConditionId;
                // The panel model lines come first so that the panel model exists before the hydro
                // model is assigned. The mesh settings call sits between the HydroModel and
                // LoadingCondition assignments.
                stringBuilder.Append(panelModel)
                             .AppendLine($"{conceptName}.{WasimSetupAnalysisOptions.Properties.HydroModel} = {loadingConditionId};")
                             .AppendLine($"{conceptName}.{WasimSetupAnalysisOptions.Methods.ReadMeshSettingsFromSectionModel}();")
                             .AppendLine($"{conceptName}.{WasimSetupAnalysisOptions.Properties.LoadingCondition} = {dataInfo};");
                return stringBuilder.ToString();
            });

            LineTranslators.Add("setPatchContinuity", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
           {
               // Only the exact text PatchContinuityOn gives true. ToLower turns C# True/False
               // into lowercase literals, so PatchContinuityOff yields false.
               return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.PatchContinuity} = {(dataInfo == "PatchContinuityOn").ToString().ToLower()};{Environment.NewLine}";
           });

            LineTranslators.Add("setInfiniteDepth", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Only the exact value "1" means infinite depth; anything else maps to depth
                // specified in location.
                var isInfiniteDepthType = dataInfo == "1";
                // Stores the depth choice in Translator.HydroModel, keyed by the setup name and
                // overwriting any earlier entry.
                Translator.HydroModel.WasimSetupActivityToIsInfiniteDepthType[conceptName] = isInfiniteDepthType;
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.DepthType} = {(isInfiniteDepthType ? "DepthType.Infinite" : "DepthType.SpecifiedInLocation")};{Environment.NewLine}";
            });

            LineTranslators.Add("CalculateWaveAddedResistance", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Only the exact value "1" enables the control surface; any other value disables
                // it.
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.CreateControlSurface} = {(dataInfo == "1").ToString().ToLower()};{Environment.NewLine}";
            });
            // The three factor translators map old names to differently named properties: x goes
            // to DistanceFromHull, y to WaterlineElementSpacingFactor and z to ZLengthFactor.
            // Values are copied verbatim with no unit conversion or checking.
            LineTranslators.Add("xLengthFactor", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.DistanceFromHull} = {dataInfo};{Environment.NewLine}";
            });
            LineTranslators.Add("yLengthFactor", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.WaterlineElementSpacingFactor} = {dataInfo};{Environment.NewLine}";
            });
            LineTranslators.Add("zLengthFactor", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.ZLengthFactor} = {dataInfo};{Environment.NewLine}";
            });
            LineTranslators.Add("verticalGrowthRatio", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.VerticalGrowthFactor} = {dataInfo};{Environment.NewLine}";
            });
            // The element counts and the aspect ratio below are also passed through unchanged as
            // the raw script text.
            LineTranslators.Add("circumferentialElementNumber", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.CircumferentialElementNumber} = {dataInfo};{Environment.NewLine}";
            });
            LineTranslators.Add("verticalElementNumber", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.VerticalElementNumber} = {dataInfo};{Environment.NewLine}";
            });
            LineTranslators.Add("setRequiredAspectRatio", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.{WasimSetupAnalysisOptions.Properties.MinimumAspectRatio} = {dataInfo};{Environment.NewLine}";
            });
            // The radial element count has no target property, so the line is dropped and a
            // limitation note is recorded.
            LineTranslators.Add("radialElementNumber", (_, _, _, _) =>
            {
                AddLimitationInfo("WasimSetupActivity->radialElementNumber", LimitingInfoForRadialElementNumber);
                return string.Empty;
            });
        }

        /// <summary>
        /// Writes only the object creation, with Analyses as the parent. The registered property
        /// translators assign to the same conceptName variable.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translation = new StringBuilder();
            translation
                .AppendLine($"{conceptName} = new {nameof(WasimSetupAnalysis)}(Analyses, \"{conceptName}\");");

            return translation.ToString();
        }
    }
}
