/*
 * Translates a stability analysis into script. The constructor emits a StabilityAnalysis tied to
 * its loading condition and hydro model and derives an azimuth angle from the rotation axis. The
 * heel-angle properties are only collected per analysis in Translator.Workspace and return no
 * script. setKidTag later reads them back to emit a HeelAngles object, attaches it, and adds a
 * StrengthAnalysis when the hydro model has sectional load data. Cut-off options without a
 * counterpart are reported through FeaturesNotSupported instead.
 */
using System.Collections.Generic;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class HydroStaticAnalysis : H4ConceptBase
    {
        /// <summary>
        /// Key and message pairs for FeaturesNotSupported; each message repeats its key, followed
        /// by a run of spaces and then the explanation.
        /// </summary>
        public static readonly string NotSupportedCutOffTypeKey = "StabilityAnalysis->cutOffType=GMInitialCutOff";
        public static readonly string NotSupportedCutOffTypeInfo = @"StabilityAnalysis->cutOffType=GMInitialCutOff                           The option ""No cut off"" is used";
        public static readonly string NotSupportedUndamagedLoadingConditionKey = "StabilityAnalysis->undamagedLoadingCondition";
        public static readonly string NotSupportedUndamagedLoadingConditionInfo = "StabilityAnalysis->undamagedLoadingCondition                            Replaced by a reference to Upright condition in the new version of HydroD";

        public static readonly string LimitationRotationAxisKey = "StabilityAnalysis->rotationAxis";
        /// <summary>
        /// The message spans two lines joined by Environment.NewLine, with the second line indented
        /// by spaces.
        /// </summary>
        public static readonly string LimitationRotationAxisInfo = $@"StabilityAnalysis->rotationAxis                                         Stability analysis with rotation axis Z-component different from zero has been specified. The projection of the rotation axis{System.Environment.NewLine}                                                                        in the XY-plane will be used to obtain the azimuth angle.";
        public HydroStaticAnalysis()
        {
            LineTranslators.Add("intervalStartAngle", TranslateProperty_intervalStartAngle);
            LineTranslators.Add("intervalEndAngle", TranslateProperty_intervalEndAngle);
            LineTranslators.Add("angleStep", TranslateProperty_angleStep);

            LineTranslators.Add("cutOffType", TranslateProperty_cutOffType);
            LineTranslators.Add("undamagedLoadingCondition", TranslateProperty_undamagedLoadingCondition);
            LineTranslators.Add("setKidTag", TranslateMethodSetKidTag);
        }

        /// <summary>
        /// setKidTag builds both the HeelAngles object and its DeferredReference path from
        /// GetHeelAnglesName, so the created object and the reference to it use the same name.
        /// </summary>
        public static string GetHeelAnglesName(string stabilityAnalysisName)
        {
            return "HeelAngles_" + stabilityAnalysisName;
        }
        public static string GetStrengthAnalysisName(string stabilityAnalysisName)
        {
            return "StrengthAnalysis_" + stabilityAnalysisName;
        }
        public static string GetHeelingForceModelName(string stabilityAnalysisName)
        {
            return "HeelingForceModel_" + stabilityAnalysisName;
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Fields are split on ", ": the loading condition is field 0, the rotation axis field
            // 2 and free trim field 3. The vector's components must therefore not be separated by
            // ", ", or the vector would be cut into several fields.
            string[] paramArray = dataInfo.Split(new string[] { ", " }, System.StringSplitOptions.RemoveEmptyEntries);

            var loadingConditionName = paramArray[0].Trim();
            paramArray[1].Trim();
            var rotationAxis = paramArray[2].Trim();
            var freeTrim = paramArray[3].Trim();


            // Dictionary.Add throws ArgumentException if an analysis with the same name was
            // already translated; setKidTag reads the stored loading condition back.
            Translator.Workspace.HydroStaticAnalysisToLoadingConditionDictionary.Add(conceptName, loadingConditionName);
            // Throws KeyNotFoundException unless the loading condition was registered earlier, so
            // loading conditions must be translated before their analyses.
            var hydroModelName = Translator.Workspace.LoadingConditionToHydroModelDictionary[loadingConditionName];

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");

            sb.AppendLine($"{conceptName} = new StabilityAnalysis(Analyses, \"{conceptName}\");");
            sb.AppendLine($"{conceptName}.HydroModel = DeferredReference(\"/Workspace/HydroModels/{hydroModelName}\");");
            sb.AppendLine($"{conceptName}.LoadCaseDefinition = LoadCaseDefinition.LoadingCondition;");
            sb.AppendLine($"{conceptName}.LoadingCondition = DeferredReference(\"/Workspace/HydroModels/{hydroModelName}/{loadingConditionName}\");");

            rotationAxis = rotationAxis.Replace("Vector3d(", string.Empty);
            rotationAxis = rotationAxis.Replace(")", string.Empty);
            var parameters = rotationAxis.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

            var xToken = parameters[0].Trim();
            var yToken = parameters[1].Trim();
            var zToken = parameters[2].Trim();
            // Splitting with a null separator splits at whitespace, so a component such as "1 m"
            // reduces to "1" and the unit is dropped before parsing.
            var dimensionlessX = xToken.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries)[0].Trim();
            var dimensionlessY = yToken.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries)[0].Trim();
            var dimensionlessZ = zToken.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries)[0].Trim();
            var doubleX = double.Parse(dimensionlessX, System.Globalization.CultureInfo.InvariantCulture);
            var doubleY = double.Parse(dimensionlessY, System.Globalization.CultureInfo.InvariantCulture);
            var doubleZ = double.Parse(dimensionlessZ, System.Globalization.CultureInfo.InvariantCulture);

            // A nonzero Z only records a limitation note; the angle below is computed from X and Y
            // alone.
            if (doubleZ != 0)
            {
                AddLimitationInfo("StabilityAnalysis->rotationAxis", 
                    @$"Stability analysis with rotation axis Z-component different from zero has been specified. The projection of the rotation axis{System.Environment.NewLine}                                                                        in the XY-plane will be used to obtain the azimuth angle.");
            }

            // Atan2 measures from +X towards +Y: an axis of (1, 1, 0) gives 45 degrees, (0, 1, 0)
            // gives 90 and (-1, 0, 0) gives 180.
            double azimuthAngle = System.Math.Atan2(doubleY, doubleX) * 180 / System.Math.PI;

            // The "0.######" format keeps at most six decimals and drops trailing zeros, so 45
            // prints as 45 and 26.5650511... (axis 2, 1) prints as 26.565051.
            sb.AppendLine($"{conceptName}.AzimuthAngles.Add({azimuthAngle.ToString("0.######", System.Globalization.CultureInfo.InvariantCulture)} deg);");
            sb.AppendLine($"{conceptName}.FreeTrim = {freeTrim};");

            return sb.ToString();
        }
        /// <summary>
        /// Stores the start angle for setKidTag instead of emitting script, creating the
        /// per-analysis map on first use. The "0 deg" placeholder is replaced at once by dataInfo,
        /// so the latest value given wins.
        /// </summary>
        public string TranslateProperty_intervalStartAngle(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary.ContainsKey(conceptName))
            {
                Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary.Add(conceptName, new Dictionary<string, string>());
            }
            Dictionary<string, string> heelAnglesDictionary = Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary[conceptName];

            if (!heelAnglesDictionary.ContainsKey("intervalStartAngle"))
            {
                heelAnglesDictionary.Add("intervalStartAngle", "0 deg");
            }

            heelAnglesDictionary["intervalStartAngle"] = dataInfo;

            return string.Empty;
        }
        /// <summary>
        /// Same pattern as the start angle, for the end angle.
        /// </summary>
        public string TranslateProperty_intervalEndAngle(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary.ContainsKey(conceptName))
            {
                Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary.Add(conceptName, new Dictionary<string, string>());
            }
            Dictionary<string, string> heelAnglesDictionary = Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary[conceptName];

            if (!heelAnglesDictionary.ContainsKey("intervalEndAngle"))
            {
                heelAnglesDictionary.Add("intervalEndAngle", "0 deg");
            }

            heelAnglesDictionary["intervalEndAngle"] = dataInfo;

            return string.Empty;
        }
        /// <summary>
        /// Same pattern again, for the angle step.
        /// </summary>
        public string TranslateProperty_angleStep(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary.ContainsKey(conceptName))
            {
                Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary.Add(conceptName, new Dictionary<string, string>());
            }
            Dictionary<string, string> heelAnglesDictionary = Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary[conceptName];

            if (!heelAnglesDictionary.ContainsKey("angleStep"))
            {
                heelAnglesDictionary.Add("angleStep", "0 deg");
            }

            heelAnglesDictionary["angleStep"] = dataInfo;

            return string.Empty;
        }
        /// <summary>
        /// The input is trimmed, then FirstFloodCutOff keeps its name and SecondInterceptCutOff
        /// becomes SecondZeroCutOff; any unrecognised text falls through to CutOff.NoCutOff.
        /// </summary>
        public string TranslateProperty_cutOffType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            string translated = "CutOff.NoCutOff";
            dataInfo = dataInfo.Trim();
            if (dataInfo.Equals("FirstFloodCutOff"))
            {
                translated = "CutOff.FirstFloodCutOff";
            }
            else if (dataInfo.Equals("SecondInterceptCutOff"))
            {
                translated = "CutOff.SecondZeroCutOff";
            }
            else if (dataInfo.Equals("GMInitialCutOff"))
            {
                // CutOff.GMInitialCutOff has been removed from HydroD 5
                if (!Translator.Workspace.FeaturesNotSupported.ContainsKey(NotSupportedCutOffTypeKey))
                {
                    // For GMInitialCutOff no assignment is emitted and the empty return leaves the
                    // cut-off at its default; the note is recorded once, however many analyses use
                    // this option.
                    Translator.Workspace.FeaturesNotSupported.Add(NotSupportedCutOffTypeKey, NotSupportedCutOffTypeInfo);
                }

                // default option
                return string.Empty;
            }

            sb.AppendLine($"{conceptName}.CutOff = {translated};");

            return sb.ToString();
        }
        /// <summary>
        /// Emits nothing and only records a one-time not-supported note; the given value is not
        /// used.
        /// </summary>
        public string TranslateProperty_undamagedLoadingCondition(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!Translator.Workspace.FeaturesNotSupported.ContainsKey(NotSupportedUndamagedLoadingConditionKey))
            {
                Translator.Workspace.FeaturesNotSupported.Add(NotSupportedUndamagedLoadingConditionKey, NotSupportedUndamagedLoadingConditionInfo);
            }

            return string.Empty;
        }

        /// <summary>
        /// Must run after the constructor and after all three heel-angle properties have been set
        /// for this analysis; otherwise one of the dictionary lookups throws KeyNotFoundException.
        /// </summary>
        public string TranslateMethodSetKidTag(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            var dictionary = Translator.Workspace.HydroStaticAnalysisToItsHeelAnglesDictionary[conceptName];
            var intervalStartAngle = dictionary["intervalStartAngle"];
            var intervalEndAngle = dictionary["intervalEndAngle"];
            var angleStep = dictionary["angleStep"];

            sb.AppendLine("StabilityProperties = Reference(\"/Workspace/StabilityProperties\");");

            var heelAnglesName = GetHeelAnglesName(conceptName);
            sb.AppendLine($"{heelAnglesName} = new HeelAngles(StabilityProperties, \"{heelAnglesName}\");");
            // A single interval is emitted, holding the stored start, end and step text verbatim,
            // for example "0 deg", "60 deg" and "5 deg".
            sb.AppendLine($"{heelAnglesName}.Items.Add(new HeelAngleInterval());");

            sb.AppendLine($"{heelAnglesName}.Items[0].FromAngle = {intervalStartAngle};");
            sb.AppendLine($"{heelAnglesName}.Items[0].ToAngle = {intervalEndAngle};");
            sb.AppendLine($"{heelAnglesName}.Items[0].Step = {angleStep};");

            // The analysis variable is reassigned from its workspace path before HeelAngles is set
            // on it.
            sb.AppendLine($"{conceptName} = Reference(\"/Workspace/Analyses/{conceptName}\");");
            sb.AppendLine($"{conceptName}.HeelAngles =DeferredReference(\"/Workspace/StabilityProperties/{heelAnglesName}\");");

            // StrengthAnalysis
            var loadingConditionName = Translator.Workspace.HydroStaticAnalysisToLoadingConditionDictionary[conceptName];
            var hydroModelName = Translator.Workspace.LoadingConditionToHydroModelDictionary[loadingConditionName];

            // The StrengthAnalysis is added only when the hydro model has an entry in the
            // sectional-load map, and it points at the same hydro model and loading condition as
            // the stability analysis.
            if (Translator.Workspace.HydroModelToSectionalLoadInfoToLoadCrossSectionsNameDictionary.ContainsKey(hydroModelName))
            {
                sb.AppendLine("Analyses = Reference(\"/Workspace/Analyses\");");

                var strengthAnalysisName = GetStrengthAnalysisName(conceptName);
                sb.AppendLine($"{strengthAnalysisName} = new StrengthAnalysis(Analyses, \"{strengthAnalysisName}\");");
                sb.AppendLine($"{strengthAnalysisName}.HydroModel = DeferredReference(\"/Workspace/HydroModels/{hydroModelName}\");");
                sb.AppendLine($"{strengthAnalysisName}.LoadCaseDefinition = LoadCaseDefinition.LoadingCondition;");
                sb.AppendLine($"{strengthAnalysisName}.LoadingCondition = DeferredReference(\"/Workspace/HydroModels/{hydroModelName}/{loadingConditionName}\");");
            }

            return sb.ToString();
        }
    }
}
