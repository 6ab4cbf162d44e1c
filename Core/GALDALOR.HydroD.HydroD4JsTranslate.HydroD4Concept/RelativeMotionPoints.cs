/*
 * Translates the relative motion points of a Wasim analysis into BodyMotionPoint items on one
 * BodyMotionPoints concept per HydroModel. TranslateConstructor resolves the HydroModel in two
 * steps, from WasimAnalysis to WasimSetupActivity and from that to HydroModel. It then either
 * creates the concept or references the existing one and picks up its point count. addPoint
 * appends points at the running index and skips any point already translated for that HydroModel.
 * Points from several analyses on one HydroModel are merged this way, which the limitation note
 * reports.
 */
using System.Collections.Generic;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class RelativeMotionPoints : H4ConceptBase
    {
        /// <summary>
        /// The same script variable name serves every HydroModel; the Reference path in
        /// TranslateConstructor ties it to the right one.
        /// </summary>
        private const string BodyMotionPointsConceptName = "BodyMotionPoints1";
        /// <summary>
        /// Index of the next point in BodyMotionPointsList, set in TranslateConstructor and
        /// advanced by addPoint.
        /// </summary>
        private int bodyMotionPointIndex = 0;
        private string hydroModelName = null;
        private const string LimitationMessageForWasimAnalysisRelativeMotionPoints = "When RelativeMotionPoints are given for more than one WasimAnalysis and the activities are referring\r\n" +
                                                                                     "                                                                        to the same HydroModel, the RelativeMotionPoints for all the activities will be merged in the translation.\r\n" +
                                                                                     "                                                                        The number of body motion points in each of the Wasim analyses may then be larger in the new version. The\r\n" +
                                                                                     "                                                                        user has to manually clean up and remove points that are not needed.";
        /// <summary>
        /// Static, so every instance shares the record of translated points. Each new instance
        /// clears it in its constructor, discarding what earlier instances recorded.
        /// </summary>
        private static readonly Dictionary<string, List<(string X, string Y, string Z)>> HydroModelToTranslatedRelativeMotionPoints = new();
        public RelativeMotionPoints() : base()
        {
            LineTranslators.Add(
                "addPoint",
                TranslateMethod_addPoint
            );
            
            HydroModelToTranslatedRelativeMotionPoints.Clear();
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            string wasimAnalysisConceptName = dataInfo;
            
            // If either lookup fails, nothing is emitted and neither field is assigned.
            if (!Translator.Workspace.WasimAnalysisToWasimSetupAnalysisConceptNameDictionary.TryGetValue(wasimAnalysisConceptName,
                    out string wasimSetupActivityName))
            {
                return string.Empty;
            }

            if (!Translator.Workspace.WasimSetupActivityToHydroModelDictionary.TryGetValue(wasimSetupActivityName,
                    out string resolvedHydroModelName))
            {
                return string.Empty;
            }

            hydroModelName = resolvedHydroModelName;
            
            StringBuilder sb = new StringBuilder();
            
            // An entry here means a BodyMotionPoints concept has already been emitted for this
            // HydroModel, by this concept or an earlier one.
            if (!Translator.Workspace.HydroModelToBodyMotionPoints.ContainsKey(hydroModelName))
            {
                // The index restarts only when the BodyMotionPoints concept is first created. A
                // reused concept continues from the number of points already translated for that
                // HydroModel.
                bodyMotionPointIndex = 0;
                string constructorLine = string.Format("{1} = new BodyMotionPoints({0}, \"{1}\");", hydroModelName,
                    BodyMotionPointsConceptName);
                sb.AppendLine(constructorLine);
                Translator.Workspace.HydroModelToBodyMotionPoints[hydroModelName] = BodyMotionPointsConceptName;
            }
            else
            {
                var reconstructedBodyMotionPoints = $"{BodyMotionPointsConceptName} = Reference(\"/Workspace/HydroModels/{hydroModelName}/{BodyMotionPointsConceptName}\");";
                sb.AppendLine(reconstructedBodyMotionPoints);
                // Numbering continues after the points already translated; with 3 points from an
                // earlier analysis, the next point gets index 3.
                bodyMotionPointIndex = HydroModelToTranslatedRelativeMotionPoints.TryGetValue(hydroModelName, out var existingPoints) ? existingPoints.Count : 0;
                AddLimitationInfo("WasimAnalysis->RelativeMotionPoints", LimitationMessageForWasimAnalysisRelativeMotionPoints);
            }
            
            return sb.ToString();
        }

        public string TranslateMethod_addPoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // With no resolved HydroModel there is no list or concept to add to, so the point is
            // dropped.
            if (hydroModelName == null)
            {
                return string.Empty;
            }

            var point = PointTranslator.Parse(dataInfo);

            if (!HydroModelToTranslatedRelativeMotionPoints.TryGetValue(hydroModelName, out var pointList))
            {
                pointList = new List<(string X, string Y, string Z)>();
                HydroModelToTranslatedRelativeMotionPoints[hydroModelName] = pointList;
            }
            
            // Tuple equality compares the X, Y and Z strings, so only an exact textual repeat is
            // skipped, and a skipped point uses no index.
            if (pointList.Contains(point))
            {
                return string.Empty;
            }

            pointList.Add(point);
            
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("BodyMotionPoints1.BodyMotionPointsList.Add(new BodyMotionPoint());");
            sb.AppendLine($"{BodyMotionPointsConceptName}.BodyMotionPointsList[{bodyMotionPointIndex}].X = {point.X};");
            sb.AppendLine($"{BodyMotionPointsConceptName}.BodyMotionPointsList[{bodyMotionPointIndex}].Y = {point.Y};");
            sb.AppendLine($"{BodyMotionPointsConceptName}.BodyMotionPointsList[{bodyMotionPointIndex}].Z = {point.Z};");
            bodyMotionPointIndex++;
            return sb.ToString();
        }
    }
}
