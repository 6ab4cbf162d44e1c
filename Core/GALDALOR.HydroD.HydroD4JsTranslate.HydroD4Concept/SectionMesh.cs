/*
 * Translates a section mesh concept into property assignments on an existing Wasim setup analysis
 * instead of creating an object. The constructor finds the target setup analysis, passing through
 * a Wasim analysis name if one maps to it, records the panel and hydro model links and resets
 * per-concept state. Handlers then emit lines on that target and share state that makes script
 * order matter. setPatchSettings advances a running MeshSettings index, while setOriginMidship and
 * setMeshType set flags read by later handlers. hasExtensionOfWaterline gates
 * setExtensionOfWaterline. Waterline and trim are emitted as offsets from the loading condition
 * linked to the setup analysis, and unsupported settings produce limitation info instead of code.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using QuantityTypes;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept {
    /// <summary>
    /// Every handler here writes to wasimSetupActivityName, never to the section mesh concept name
    /// itself.
    /// </summary>
    public class SectionMesh : H4ConceptBase {
        private const string LimitationInfoForSetApplyKuttaCondition = @"The Kutta condition has been supported since HydroMesh 4.1, but it is temporarily not supported by the new
                                                                        HydroD GUI. If you need to use it, please add ""kutta = 1"" to the default file and use the hydro mesh command
                                                                        to regenerate the mesh.";

        /// <summary>
        /// Reported by setMeshType when a user-controlled mesh follows setOriginMidship(true).
        /// </summary>
        private const string LimitationInfoForWhenMidshipIsTrueAndMeshTypeIsUserControlled = @"When the option to set global origin as midship is used and the free surface mesh is read from an XML file,
                                                                        the free surface mesh will be translated to a wrong position in the new version. This is due to a difference
                                                                        in the XML file format between version 4.10 and the new version when midship is selected. To use the XML file
                                                                        in the new version, a workaround is to change to ""Above input origin"". The mesh must then be regenerated either
                                                                        by executing the command WasimSetupAnalysis1.GenerateMesh(); in the Commands window or by selecting ""Create mesh""
                                                                        from the Wasim setup analysis context menu. If the second option is used, the message about the changed waterline
                                                                        should be disregarded, i.e. do not reload as a new database.";

        /// <summary>
        /// Reported by setHeel whenever the heel converts to a non-zero angle in degrees.
        /// </summary>
        private const string LimitationInfoForSetHeel = @"The option to specify the heel angle different from zero when generating the mesh for the Wasim setup analysis
                                                                        is not supported. The heel angle property in the loading condition can be used for this purpose.";

        /// <summary>
        /// Target object for every emitted line; set in TranslateConstructor.
        /// </summary>
        private string wasimSetupActivityName;
        /// <summary>
        /// Next MeshSettings index; reset to 0 per concept and incremented once per
        /// setPatchSettings call.
        /// </summary>
        private int sectionMeshIndex;
        /// <summary>
        /// Set by hasExtensionOfWaterline; setExtensionOfWaterline emits null unless this was set
        /// true earlier.
        /// </summary>
        private bool hasExtensionOfWaterline;
        /// <summary>
        /// True after setOriginMidship(true); read by setMeshType.
        /// </summary>
        private bool isxFpAP;
        /// <summary>
        /// True after setMeshType("UserControlled"); while set, the parametric free-surface
        /// handlers emit nothing.
        /// </summary>
        private bool isInteractiveFreeSurfaceMesh;
        /// <summary>
        /// Initializes a new instance of the <see cref="SectionMesh"/> class.
        /// </summary>
        public SectionMesh() {
            LineTranslators.Add("setPatchSettings", TranslateProperty_setPatchSettings);
            LineTranslators.Add("setZWaterline", TranslateProperty_setZWaterline);
            LineTranslators.Add("setTrim", TranslateProperty_setTrim);
            LineTranslators.Add("setMeshType", TranslateProperty_setMeshType);
            LineTranslators.Add("loadFreeSurfaceSettings", TranslateProperty_loadFreeSurfaceSettings);
            LineTranslators.Add("hasExtensionOfWaterline", TranslateProperty_hasExtensionOfWaterline);
            LineTranslators.Add("setExtensionOfWaterline", TranslateProperty_setExtensionOfWaterline);
            LineTranslators.Add("setAspectRatioRadialGrid", TranslateProperty_setAspectRatioRadialGrid);
            LineTranslators.Add("setTotalMeshRadius", TranslateProperty_setTotalMeshRadius);
            LineTranslators.Add("setNumberOfElementsAlongWaterline", TranslateProperty_setNumberOfElementsAlongWaterline);
            LineTranslators.Add("setMinNumberPanelsAcrossWakeSheet", TranslateProperty_setMinNumberPanelsAcrossWakeSheet);
            LineTranslators.Add("setEnforceWakeSheet", TranslateProperty_setEnforceWakeSheet);
            LineTranslators.Add("setMinNumberPanelsBetweenBodies", TranslateProperty_setMinNumberPanelsBetweenBodies);
            LineTranslators.Add("setApplyKuttaCondition", TranslateProperty_setApplyKuttaCondition);
            LineTranslators.Add("setOriginMidship", TranslateProperty_setOriginMidship);
            LineTranslators.Add("regenerateGeometry", TranslateProperty_regenerateGeometry);
            LineTranslators.Add("specifyNumberOfWaterlineElements", TranslateProperty_specifyNumberOfWaterlineElements);
            LineTranslators.Add("setHeel", TranslateProperty_setHeel);
            LineTranslators.Add("setRequiredAspectRatio", TranslateProperty_setRequiredAspectRatio);
        }

        /// <summary>
        /// Translates the constructor for a section.
        /// </summary>
        /// <returns>The full constructor call.</returns>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Data info only contains the concept it is connected to
            string[] parameters = GetParameters(dataInfo);
            // The first parameter names either a Wasim analysis or the setup analysis itself.
            this.wasimSetupActivityName = parameters[0].Trim();

            _ = Translator.Workspace.WasimAnalysisToWasimSetupAnalysisConceptNameDictionary.TryGetValue(this.wasimSetupActivityName, out string wasimSetupActivityFromWasimAnalysis);

            // Falls back to the raw parameter when no Wasim analysis maps to it. For example,
            // "WasimAnalysis1" mapped to "WasimSetupAnalysis1" makes every handler emit
            // "WasimSetupAnalysis1.…".
            this.wasimSetupActivityName = wasimSetupActivityFromWasimAnalysis ?? parameters[0].Trim();

            _ = Translator.Workspace.WasimSetupActivityToHydroModelDictionary.TryGetValue(this.wasimSetupActivityName, out string hydroModel);
            // When no hydro model was found, hydroModel is null and the panel model lookup is
            // skipped, leaving panelModel null.
            string panelModel = null;
            _ = hydroModel != null && Translator.Workspace.HydroModelToPanelModelDictionary.TryGetValue(hydroModel, out panelModel);
            // May store null when the hydro model or its panel model is not yet known.
            Translator.Workspace.SectionMeshToPanelModel[conceptName] = panelModel;
            Translator.HydroModel.SectionHullMeshToHydroModel[conceptName] = hydroModel;

            // Per-concept flags are reset so a reused instance starts clean. The constructor
            // itself emits no code.
            this.isxFpAP = false;
            this.sectionMeshIndex = 0;
            this.hasExtensionOfWaterline = false;
            this.isInteractiveFreeSurfaceMesh = false;
            return string.Empty;
        }

        /// <summary>
        /// Same parameter layouts as the hull mesh version, but the patch number (parameter 0) is
        /// ignored. The Nth call writes MeshSettings[N-1]. In the short layout, include stays
        /// "true", the growths stay "1" and only parameter 3 is read as the intersection.
        /// </summary>
        private string TranslateProperty_setPatchSettings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            string[] parameters = GetParameters(dataInfo);
            string elementsAcross = parameters[1].Trim();
            string elementsAlong = parameters[2].Trim();
            string growthAlongNew = "1";
            string growthAcrossNew = "1";
            bool intersection = false;
            string include = "true";
            if (parameters.Length == 7) {
                growthAcrossNew = parameters[3].Trim();
                growthAlongNew = parameters[4].Trim();
                intersection = parameters[5].Trim().Equals("BowSternIntersection");
                include = parameters[6].Trim();
            }
            else {
                intersection = parameters[3].Trim().Equals("BowSternIntersection");
            }

            StringBuilder sb3 = new StringBuilder();
            sb3.AppendLine($"{this.wasimSetupActivityName}.MeshSettings[{this.sectionMeshIndex}].Include = {include};");
            sb3.AppendLine($"{this.wasimSetupActivityName}.MeshSettings[{this.sectionMeshIndex}].ElementsAlong = {elementsAlong};");
            sb3.AppendLine($"{this.wasimSetupActivityName}.MeshSettings[{this.sectionMeshIndex}].ElementsAcross = {elementsAcross};");
            sb3.AppendLine($"{this.wasimSetupActivityName}.MeshSettings[{this.sectionMeshIndex}].GrowthAlong = {growthAlongNew};");
            sb3.AppendLine($"{this.wasimSetupActivityName}.MeshSettings[{this.sectionMeshIndex}].GrowthAcross = {growthAcrossNew};");
            sb3.AppendLine($"{this.wasimSetupActivityName}.MeshSettings[{this.sectionMeshIndex}].CurveIntersection = {intersection.ToString().ToLower()};");
            // Incremented after the lines are built, so the first call uses index 0.
            this.sectionMeshIndex++;
            return sb3.ToString();
        }

        private string TranslateProperty_setZWaterline(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Emits nothing when the setup analysis has no loading condition or that condition has
            // no stored waterline data.
            if (!this.TryGetLoadingConditionAndWaterLineZ_Trim_Angle_Heel_Angle(out (string waterLineZ, string trim, string angle) waterLineTrimAngleHealAngle)) {
                return string.Empty;
            }

            string loadingConditionWaterLineZ = waterLineTrimAngleHealAngle.waterLineZ;
            // The stored loading-condition value is expected as "value unit"; the second
            // space-separated token is the unit both values are converted to.
            string loadingConditionValueWithUnit = loadingConditionWaterLineZ.Split(" ")[1];
            if (UnitProvider.Default.TryGetUnit(typeof(Length), loadingConditionValueWithUnit, out IQuantity destinationUnit) &&
                UnitProvider.Default.TryParse(typeof(Length), dataInfo, CultureInfo.InvariantCulture, out IQuantity quantity) &&
                UnitProvider.Default.TryParse(typeof(Length), loadingConditionWaterLineZ, CultureInfo.InvariantCulture, out IQuantity loadingConditionQuantity)) {
                double quantityValue = quantity.ConvertTo(destinationUnit);
                double loadingConditionQuantityValue = loadingConditionQuantity.ConvertTo(destinationUnit);
                // Emitted as loading condition minus script value. For example, a loading
                // condition of "10 m" and script "8 m" give AddHeave = 2 m.
                double zWaterLine = loadingConditionQuantityValue - quantityValue;
                if (Math.Abs(zWaterLine) > 0.00001) {
                    // Differences at or below 1e-5 count as zero. This flag is only ever set to
                    // true here, never cleared.
                    Translator.Workspace.WasimSetupActivityToAddedHeave[this.wasimSetupActivityName] = true;
                }
                string quantityValueWithUnit = zWaterLine.ToString(CultureInfo.InvariantCulture) + " " + loadingConditionValueWithUnit;
                return $"{this.wasimSetupActivityName}.AddHeave = {quantityValueWithUnit};{System.Environment.NewLine}";
            }

            // Reached when the unit or either value fails to parse, in which case no line is
            // emitted.
            return string.Empty;
        }

        private string TranslateProperty_setTrim(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            if (!this.TryGetLoadingConditionAndWaterLineZ_Trim_Angle_Heel_Angle(out (string waterLineZ, string trim, string angle) waterLineTrimAngleHealAngle)) {
                return string.Empty;
            }

            string loadingConditionTrim = waterLineTrimAngleHealAngle.trim;
            string loadingConditionValueWithUnit = loadingConditionTrim.Split(" ")[1];
            if (UnitProvider.Default.TryGetUnit(typeof(Angle), loadingConditionValueWithUnit, out IQuantity destinationUnit) &&
                UnitProvider.Default.TryParse(typeof(Angle), dataInfo, CultureInfo.InvariantCulture, out IQuantity quantity) &&
                UnitProvider.Default.TryParse(typeof(Angle), loadingConditionTrim, CultureInfo.InvariantCulture, out IQuantity loadingConditionQuantity)) {
                double quantityValue = quantity.ConvertTo(destinationUnit);
                double loadingConditionQuantityValue = loadingConditionQuantity.ConvertTo(destinationUnit);
                // The sign is the reverse of the waterline case: script minus loading condition.
                // For example, script "3 deg" and loading condition "1 deg" give AddPitch = 2 deg.
                double zTrim = quantityValue - loadingConditionQuantityValue;
                if (Math.Abs(zTrim) > 0.00001) {
                    Translator.Workspace.WasimSetupActivityToAddedPitch[this.wasimSetupActivityName] = true;
                }
                string quantityValueWithUnit = zTrim.ToString(CultureInfo.InvariantCulture) + " " + loadingConditionValueWithUnit;
                return $"{this.wasimSetupActivityName}.AddPitch = {quantityValueWithUnit};{System.Environment.NewLine}";
            }

            return string.Empty;
        }

        private string TranslateProperty_setMeshType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            string value = dataInfo.Trim();
            // Only the exact values "Automatic" and "UserControlled" are accepted; anything else,
            // including other casing, throws ArgumentException.
            string valueInNewTranslation = value switch {
                "Automatic" => "FreeSurfaceMeshGenerationType.ParametricFreeSurfaceMesh",
                "UserControlled" => "FreeSurfaceMeshGenerationType.InteractiveFreeSurfaceMesh",
                _ => throw new ArgumentException("Invalid mesh type"),
            };
            this.isInteractiveFreeSurfaceMesh = value == "UserControlled";
            // The limitation is reported only if setOriginMidship(true) came earlier in the
            // script; the reverse order reports nothing.
            if (this.isxFpAP && this.isInteractiveFreeSurfaceMesh) {
                this.AddLimitationInfo("SectionMesh->setOriginMidship(true)", LimitationInfoForWhenMidshipIsTrueAndMeshTypeIsUserControlled);
            }
            return $"{this.wasimSetupActivityName}.FreeSurfaceMeshGenerationType = {valueInNewTranslation};{System.Environment.NewLine}";
        }

        private string TranslateProperty_loadFreeSurfaceSettings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            StringBuilder sb = new StringBuilder();
            // Whitespace and surrounding quotes are removed, and a relative path is resolved
            // against the clean JS file's folder.
            string mshdFilePath = dataInfo.Trim().Trim('"');
            if (!Path.IsPathRooted(mshdFilePath)) {
                mshdFilePath = Path.Combine(Path.GetDirectoryName(cleanJsFilePath), mshdFilePath);
            }

            // The path is stored relative to the workspace folder.
            string relativeFilePath = Path.GetRelativePath(workspaceFolderPath, mshdFilePath);
            relativeFilePath = relativeFilePath.Replace("/", "\\\\");
            // Backslashes are doubled so the path survives as a string literal in the emitted
            // line; "Mesh\file.mshd" becomes "Mesh\\file.mshd".
            relativeFilePath = relativeFilePath.Replace("\\", "\\\\");
            sb.AppendLine($"{this.wasimSetupActivityName}.HydroMeshDatabaseFileName = \"{relativeFilePath}\";");
            return sb.ToString();
        }

        private string TranslateProperty_hasExtensionOfWaterline(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Compared without trimming, so only the exact text "true" enables the extension.
            this.hasExtensionOfWaterline = dataInfo == "true";
            return string.Empty;
        }

        private string TranslateProperty_setExtensionOfWaterline(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Only the first space-separated token is kept, so "5 m" emits 5 without its unit.
            string value = dataInfo.Split(' ')[0];
            string translatedValue = this.hasExtensionOfWaterline ? value : "null";
            return $"{this.wasimSetupActivityName}.ExtensionOfWaterline = {translatedValue};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setAspectRatioRadialGrid(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // This handler and the next five emit nothing once a user-controlled mesh type was
            // set, so setMeshType must precede them to take effect.
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : $"{this.wasimSetupActivityName}.AspectRatioRadialGrid = {dataInfo.Trim()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setTotalMeshRadius(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : $"{this.wasimSetupActivityName}.TotalMeshRadius = {dataInfo.Trim()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setNumberOfElementsAlongWaterline(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : $"{this.wasimSetupActivityName}.NumberOfElementsAlongWaterline = {dataInfo.Trim()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setMinNumberPanelsAcrossWakeSheet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : $"{this.wasimSetupActivityName}.MinimumNumberOfPanelsAcrossWakeSheet = {dataInfo.Trim()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setEnforceWakeSheet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Lowered so "True" from the script becomes the literal true.
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : $"{this.wasimSetupActivityName}.EnforceWakeSheet = {dataInfo.Trim().ToLower()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setMinNumberPanelsBetweenBodies(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : $"{this.wasimSetupActivityName}.MinimumNumberOfPanelsBetweenHulls = {dataInfo.Trim()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setApplyKuttaCondition(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return $"{this.wasimSetupActivityName}.ApplyKuttaConditions = {dataInfo.Trim()};{System.Environment.NewLine}";
        }

        private string TranslateProperty_setOriginMidship(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Any trimmed value other than exactly "true" selects AboveInputOrigin and clears the
            // midship flag.
            this.isxFpAP = dataInfo.Trim() == "true";
            string valueInNewTranslation = dataInfo.Trim() == "true" ? "GlobalOriginType.Midship" : "GlobalOriginType.AboveInputOrigin";
            return $"{this.wasimSetupActivityName}.GlobalOriginType = {valueInNewTranslation};{System.Environment.NewLine}";
        }

        private string TranslateProperty_regenerateGeometry(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return $"{this.wasimSetupActivityName}.GenerateMesh();{System.Environment.NewLine}";
        }

        private string TranslateProperty_specifyNumberOfWaterlineElements(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Only "false" on a parametric mesh emits anything, clearing the element count to
            // null. A later setNumberOfElementsAlongWaterline line would be emitted after it and
            // set a value again.
            return this.isInteractiveFreeSurfaceMesh ? string.Empty : dataInfo.Trim() == "false" ? $"{this.wasimSetupActivityName}.NumberOfElementsAlongWaterline = null;{System.Environment.NewLine}" : string.Empty;
        }

        private string TranslateProperty_setHeel(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            // Converted to degrees only to test for zero; this handler never emits code, so a
            // non-zero heel just adds limitation info.
            double heel = UnitTranslator.ConvertToTargetUnit(dataInfo.Trim(), "deg", typeof(Angle));
            if (heel != 0.0) {
                this.AddLimitationInfo("SectionMesh->setHeel()", LimitationInfoForSetHeel);
            }
            return string.Empty;
        }

        private string TranslateProperty_setRequiredAspectRatio(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath) {
            return $"{this.wasimSetupActivityName}.MinimumAspectRatio = {dataInfo};{System.Environment.NewLine}";
        }

        /// <summary>
        /// Two-step lookup: setup analysis to loading condition name, then that name to its stored
        /// string tuple. It returns false at the first miss, with the tuple left as three empty
        /// strings.
        /// </summary>
        private bool TryGetLoadingConditionAndWaterLineZ_Trim_Angle_Heel_Angle(out (string waterLineZ, string trim, string angle) waterLineTrimAngleHealAngle) {
            waterLineTrimAngleHealAngle = (string.Empty, string.Empty, string.Empty);
            if (!Translator.Workspace.WasimSetupActivityToLoadingConditionDictionary.TryGetValue(this.wasimSetupActivityName, out string loadingConditionName)) {
                return false;
            }

            return Translator.Workspace.LoadingConditionToWaterLineZAndTrimAngleDictionary.TryGetValue(loadingConditionName, out waterLineTrimAngleHealAngle);
        }
    }
}
