/*
 * Translates a WindHeelingMomentCurve into a heeling force model on a hydro model. The constructor
 * records which hydrostatic analysis a user-defined curve belongs to. The curve property later
 * follows that record through the analysis's loading condition to its hydro model. It then emits a
 * moment table with a single azimuth and a single waterline, built from the curve points, and
 * links the model to the analysis. Empiric flow-grid curves and their drag and wind-profile
 * properties only log not-supported notes and produce no script.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WindHeelingMomentCurve : H4ConceptBase
    {
        public WindHeelingMomentCurve()
        {
            LineTranslators.Add("curve", TranslateProperty_curve);
            LineTranslators.Add("dragCoefficientCurve", TranslateProperty_dragCoefficientCurve);
            LineTranslators.Add("dragBlockCoefficientCurve", TranslateProperty_dragBlockCoefficientCurve);
            LineTranslators.Add("windProfile", TranslateProperty_windProfile);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            //Unsupported scripting functions
            string[] input = dataInfo.Split([", "], StringSplitOptions.RemoveEmptyEntries);
            // dataInfo is split on comma-space, so input[0] is the analysis name and input[1] is
            // the curve type; fewer than two parts throws IndexOutOfRangeException.
            string hydrostaticAnalysis = input[0];
            string curveType = input[1].Trim();

            if (curveType.Equals("WindHeelingMomentUserDefined"))
            {
                // Only user-defined curves are recorded, and this entry is the first thing
                // TranslateProperty_curve looks up.
                Translator.Workspace.WindHeelingMomentCurveToHydroStaticAnalysisDictionary.Add(conceptName, hydrostaticAnalysis);
            }
            else if (curveType.Equals("WindHeelingMomentEmpiricFlowGrid"))
            {
                AddNotSupportedInfo($@"WindHeelingMomentCurve->curveType={curveType}", $"Heeling force model will not be created");
            }

            // No script is written here for any curve type; all output comes from the curve
            // property.
            return string.Empty;
        }

        public string TranslateProperty_curve(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new();

            // The lookups chain curve, then analysis, then loading condition, then hydro model
            // through the workspace maps. All three entries must already exist, and a curve that
            // was not user-defined gets none from the constructor.
            string hsaName = Translator.Workspace.WindHeelingMomentCurveToHydroStaticAnalysisDictionary[conceptName];
            string conditionName = Translator.Workspace.HydroStaticAnalysisToLoadingConditionDictionary[hsaName];
            string hydroModelName = Translator.Workspace.LoadingConditionToHydroModelDictionary[conditionName];

            string heelingForceModelName = HydroStaticAnalysis.GetHeelingForceModelName(hsaName);
            // Removing Array( and every ) leaves a flat list that alternates heel angle and moment
            // values.
            dataInfo = dataInfo.Replace("Array(", string.Empty);
            dataInfo = dataInfo.Replace(")", string.Empty);
            string[] itemStrings = dataInfo.Split([", "], StringSplitOptions.RemoveEmptyEntries);

            // The pairs are interleaved: Array(0, 10, 5, 20) gives heel angles 0 and 5 with
            // moments 10 and 20. An odd trailing value is dropped by the integer division.
            int itemCount = itemStrings.Length / 2;
            string[] xString = new string[itemCount];
            string[] yString = new string[itemCount];

            for (int i = 0; i < itemCount; i++)
            {
                xString[i] = itemStrings[i * 2];
                yString[i] = itemStrings[i * 2 + 1];
            }

            //use the name of WindHeelingMomentCurve for HeelingForceModel
            sb.AppendLine($@"{hydroModelName} = Reference(""/Workspace/HydroModels/{hydroModelName}"");");
            // The model is created with no element model or translation and carries only the
            // user-defined moments set up below.
            sb.AppendLine($@"{heelingForceModelName} = new HeelingForceModel({hydroModelName}, ""{heelingForceModelName}"");");
            sb.AppendLine($@"{heelingForceModelName}.ElementModel = null;");
            sb.AppendLine($@"{heelingForceModelName}.Translation = null;");
            // The object names are fixed, so every curve emits the same
            // UserDefinedWindHeelingMoments1 and UserDefinedWindHeelingMomentTable1 identifiers,
            // each under its own heeling force model.
            sb.AppendLine(@"UserDefinedWindHeelingMoments1 = new UserDefinedWindHeelingMoments(" + heelingForceModelName + @", ""UserDefinedWindHeelingMoments1"");");
            sb.AppendLine("UserDefinedWindHeelingMoments1.Type = UserDefinedWindHeelingMomentsType.Azimuth;");
            sb.AppendLine("UserDefinedWindHeelingMoments1.WaterlineZ = 0 m;");//According to HydroD4js user manual
            sb.AppendLine("UserDefinedWindHeelingMoments1.RotationAngle = 0 deg;");//set it to zero just to avoid ungiven properties
            sb.AppendLine("UserDefinedWindHeelingMoments1.RotationAxisAzimuthAngle = 0 deg;");//set it to zero just to avoid ungiven properties
            //add 0 degree as the only azimuth and waterline to the lists
            sb.AppendLine("UserDefinedWindHeelingMoments1.Azimuths.Add(0 deg);");
            sb.AppendLine("UserDefinedWindHeelingMoments1.WaterlineZs.Add(0 m);");
            // With one azimuth (0 deg) and one waterline (0 m) already added, heel angle is the
            // table's only varying axis, with one entry per x value.
            foreach (string item in xString)
            {
                sb.AppendLine($"UserDefinedWindHeelingMoments1.HeelAngles.Add({item});");
            }

            sb.AppendLine("UserDefinedWindHeelingMomentTable1 = new UserDefinedWindHeelingMomentTable(UserDefinedWindHeelingMoments1, \"UserDefinedWindHeelingMomentTable1\");");
            for (int i = 0; i < itemCount; i++)
            {
                // Moment i goes into azimuth slot 0 at column i, matching heel angle i added
                // above.
                sb.AppendLine($"UserDefinedWindHeelingMomentTable1.ItemsAzimuth[0][{i}] = {yString[i]};");//add to the first [0] azimuth slot
            }
            sb.AppendLine("UserDefinedWindHeelingMomentTable1.WaterlineZ = null;");
            sb.AppendLine("UserDefinedWindHeelingMomentTable1.RotationAxisAzimuthAngle = 0 deg;");
            sb.AppendLine("UserDefinedWindHeelingMomentTable1.HeelAngle = null;");//Set it to null since we already specify waterLineZ=0m in UserDefinedWindHeelingMoments1
            sb.AppendLine($@"{hsaName} = Reference(""/Workspace/Analyses/{hsaName}"");");
            // The model is linked to the analysis last, after the model and its table exist in the
            // script.
            sb.AppendLine($@"{hsaName}.HeelingForceModel = {heelingForceModelName};");

            return sb.ToString();
        }

        /// <summary>
        /// This only logs a not-supported note, and the curve data is discarded.
        /// </summary>
        public string TranslateProperty_dragCoefficientCurve(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            //Unsupported scripting functions
            AddNotSupportedInfo("DragCoefficientCurve", "Used by the unsupported feature: WindHeelingMomentCurve->curveType=WindHeelingMomentEmpiricFlowGrid");
            return string.Empty;
        }

        public string TranslateProperty_dragBlockCoefficientCurve(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            //Unsupported scripting functions
            AddNotSupportedInfo("DragBlockCoefficientCurve", "Used by the unsupported feature: WindHeelingMomentCurve->curveType=WindHeelingMomentEmpiricFlowGrid");
            return string.Empty;
        }

        /// <summary>
        /// Logs two notes, one for the profile and one for the IMO MODU profile, and emits nothing.
        /// </summary>
        public string TranslateProperty_windProfile(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            //Unsupported scripting functions
            AddNotSupportedInfo("WindProfile", "Used by the unsupported feature: WindHeelingMomentCurve->curveType=WindHeelingMomentEmpiricFlowGrid");
            AddNotSupportedInfo(@"WindProfileIMO_MODU", "Used by the unsupported feature: WindHeelingMomentCurve->curveType=WindHeelingMomentEmpiricFlowGrid");
            return string.Empty;
        }
    }
}
