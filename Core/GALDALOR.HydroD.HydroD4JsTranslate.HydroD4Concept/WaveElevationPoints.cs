using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// Translates one WasimAnalysis's wave elevation points into OffbodyPoint entries of a single
    /// OffBodyPoints concept shared per loading condition, with coordinates moved into the global
    /// system.
    /// </summary>
    public class WaveElevationPoints : H4ConceptBase
    {
        // Limitation text to be added when WaveElevationPoints are given for more than one WasimAnalysis and these are referring to the same LoadingCondition
        private const string LimitationMessageForWasimAnalysisWaveElevationPoints = "When WaveElevationPoints are given for more than one WasimAnalysis and the activities are referring to the\r\n" +
                                                                        "                                                                        same LoadingCondition, the WaveElevationPoints for all the activities will be merged in the translation.\r\n" +
                                                                        "                                                                        The number of wave elevation points in each of the Wasim analyses may then be larger in the new version.\r\n" +
                                                                        "                                                                        The user has to manually clean up and remove points that are not needed."; 
        // Limitation text to be added when the option to add heave or pitch is used in the Wasim setup
        private const string LimitationMessageResultsMayDiffer = "In the new version of HydroD, when the option to add heave or pitch is used in Wasim setup,\r\n" +
                                                                        "                                                                        the position of the wave elevation point in the still waterline (SWL) is determined by the\r\n" +
                                                                        "                                                                        vertical projection of the point from its position relative to the body in the loading condition.\r\n" +
                                                                        "                                                                        The wave elevation results may differ from those obtained when using the old version of HydroD.";
        
        // Limitation text to be added when WaveElevationPoints are defined for more than one WasimAnalysis belonging to the same LoadingCondition
        // AND there are OffbodyPoints defined in WasimAnalysis linked WasimSetupActivity OR WadamAnalysis in the same LoadingCondition
        private const string LimitationMessageForWasimAnalysisWaveElevationPointsDuplication = "When multiple WasimAnalyses refer to the same LoadingCondition, their WaveElevationPoints will be merged\r\n" +
                                                                        "                                                                        during translation. This may result in more points than originally intended, requiring manual cleanup.\r\n" +
                                                                        "                                                                        If OffbodyPoints are already defined in either WadamAnalysis within the same LoadingCondition or\r\n" +
                                                                        "                                                                        WasimAnalysis linked WasimSetupActivity, they will also be merged into the OffBodyPoints concept together with those WaveElevationPoints.";
        
        private string loadingCondition;
        private string hydroModelName;
        private string wasimSetup;
        /// <summary>
        /// Next free slot in the shared OffbodyPoints list, seeded from the workspace count so
        /// several WaveElevationPoints blocks for one loading condition keep appending instead of
        /// overwriting index 0.
        /// </summary>
        private int offbodyPointIndex = 0;
        private bool skipTranslation = false;

        /// <summary>
        /// Built per constructor call from the loading condition's waterline and angles; addPoint
        /// relies on it, so TranslateConstructor must run first.
        /// </summary>
        private Matrix3D inputToGlobalTransform;

        private const string OffBodyPointsConceptName = "OffBodyPoints1";

        // Dictionary to track all the WaveElevationPoints added to the OffBodyPoints concept per HydroModel%LoadingCondition
        private static readonly Dictionary<(string HydroModelName, string LoadingCondition), List<(string, string, string)>> HydroModelLoadingConditionToWaveElevationPoints = new();

        public WaveElevationPoints()
        {
            LineTranslators.Add("addPoint", TranslateMethod_addPoint);
            // Each new instance clears the shared dictionary, so duplicates are only caught among
            // points added after the latest construction.
            HydroModelLoadingConditionToWaveElevationPoints.Clear();
        }
        
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new();
            string[] parameters = GetParameters(dataInfo);
            // Any missing link in the chain analysis, setup, hydro model, loading condition yields
            // no output; later addPoint calls of this block are then skipped.
            skipTranslation = true;
            if (!Translator.Workspace.WasimAnalysisToWasimSetupAnalysisConceptNameDictionary.TryGetValue(parameters[0], out wasimSetup))
                return string.Empty;
            if (!Translator.Workspace.WasimSetupActivityToHydroModelDictionary.TryGetValue(wasimSetup, out hydroModelName))
                return string.Empty;
            if (!Translator.Workspace.WasimSetupActivityToLoadingConditionDictionary.TryGetValue(wasimSetup, out loadingCondition))
                return string.Empty;
            skipTranslation = false;

            // Check for limitation
            bool isList = DoesWasimOffbodyPointsExist() || DoesWadamOffbodyPointsExist();
            (int WaveElevationCount, int UniqueWasimAnalysisCount) waveElevationCounts = GetWaveElevationCountBelongingToSameLoadingCondition(loadingCondition);
            int waveElevationCount = waveElevationCounts.WaveElevationCount;
            int wasimAnalysisCount = waveElevationCounts.UniqueWasimAnalysisCount;
            // The merge warnings apply only when more than one WasimAnalysis with points shares
            // this loading condition; the text also mentions existing OffbodyPoints when any are
            // found.
            if (wasimAnalysisCount > 1)
            {
                if (waveElevationCount > 1 & isList)
                {
                    AddLimitationInfo("WasimAnalysis->WaveElevationPoints", LimitationMessageForWasimAnalysisWaveElevationPointsDuplication);
                }
                else if (waveElevationCount > 1)
                {
                    AddLimitationInfo("WasimAnalysis->WaveElevationPoints", LimitationMessageForWasimAnalysisWaveElevationPoints);
                }
            }
            
            // Missing entries default to false, so no warning is added for setups absent from
            // these dictionaries.
            Translator.Workspace.WasimSetupActivityToAddedPitch.TryGetValue(wasimSetup, out bool isAddPitchApplied);
            Translator.Workspace.WasimSetupActivityToAddedHeave.TryGetValue(wasimSetup, out bool isAddHeaveApplied);
            if (isAddHeaveApplied | isAddPitchApplied)
            {
                AppendLimitationInfo("WasimAnalysis->WaveElevationPoints", LimitationMessageResultsMayDiffer);
            }

            // Defaults to 0 when this is the first WaveElevationPoints for the loading condition.
            offbodyPointIndex = Translator.Workspace.LoadingConditionToOffBodyPointsCountDictionary.GetValueOrDefault(loadingCondition, 0);

            //Calculating the points' reference location in Global
            //angle units in hydroD4js are given in deg, while hydroD5 in rad (device independent units)
            (string wlz, string trimAngle, string heelAngle) values = Translator.Workspace.LoadingConditionToWaterLineZAndTrimAngleDictionary[loadingCondition];
            double rotationX = UnitTranslator.ConvertToTargetUnit(values.trimAngle, "deg", typeof(QuantityTypes.Angle));
            double rotationY = UnitTranslator.ConvertToTargetUnit(values.heelAngle, "deg", typeof(QuantityTypes.Angle));
            //the waterline on WaveElevationPoints object is just for reference, sign is ignored when using trim and heel angles are used
            double zOffset = UnitTranslator.ConvertToTargetUnit(values.wlz, "m", typeof(QuantityTypes.Length));
            // Heel is passed as the first rotation and trim as the second; swapping them changes
            // every transformed point.
            inputToGlobalTransform = TransformationHelper.CreateInputToGlobalTransform(rotationY, rotationX, 0, zOffset);

            //Only write first time
            if(!Translator.Workspace.LoadingConditionToOffBodyPointsCountDictionary.TryGetValue(loadingCondition, out int _))
            {
                sb.AppendLine($@"{OffBodyPointsConceptName} = new OffBodyPoints({loadingCondition}, ""{OffBodyPointsConceptName}"");");
                sb.AppendLine($@"{OffBodyPointsConceptName}.Type = OffBodyPointsType.Specified");
                sb.AppendLine($@"{OffBodyPointsConceptName}.SpecifiedOffbodyPointsCoordinateSystemType = SpecifiedOffbodyPointsCoordinateSystemType.Global");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses point coordinate strings and transforms them to global coordinate system.
        /// </summary>
        /// <param name="dataInfo">Raw coordinate data string from HydroD format</param>
        /// <returns>Point3D in global coordinate system with doubles in meters</returns>
        private Point3D ParseAndTransformPoints(string dataInfo)
        {
            (double, double, double) xyz = PointTranslator.ToDouble(PointTranslator.Parse(dataInfo));
            double x = xyz.Item1;
            double y = xyz.Item2;
            double z = xyz.Item3;
            Point3D local = new(x, y, z);
            return inputToGlobalTransform.Transform(local);
        }

        /// <summary>
        /// (string, string, string) containing the 3D point strings properly formatted with units.
        /// </summary>
        private static (string X, string Y, string Z) FormatPoint3D(Point3D point)
        {
            // InvariantCulture keeps a dot decimal separator so the generated script parses
            // regardless of machine locale.
            string xStr = point.X.ToString(CultureInfo.InvariantCulture) + " m";
            string yStr = point.Y.ToString(CultureInfo.InvariantCulture) + " m";
            string zStr = point.Z.ToString(CultureInfo.InvariantCulture) + " m";
            return (xStr, yStr, zStr);
        }

        public override string FinalizeTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Resets the skip flag at the end of each block so it never carries into the next
            // concept.
            skipTranslation = false;
            return string.Empty;
        }

        public string TranslateMethod_addPoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (skipTranslation)
                return string.Empty;

            (string X, string Y, string Z) points;
            points = FormatPoint3D(ParseAndTransformPoints(dataInfo));
            // Key uses the fields from the latest constructor call, so points group under that
            // analysis's hydro model and loading condition.
            if(!HydroModelLoadingConditionToWaveElevationPoints.TryGetValue((hydroModelName, loadingCondition), out List<(string, string, string)> waveElevationPointsList))
            {
                waveElevationPointsList = new List<(string, string, string)>();
                HydroModelLoadingConditionToWaveElevationPoints[(hydroModelName, loadingCondition)] = waveElevationPointsList;
            }
            // Tuple equality compares the formatted strings, so points equal only after formatting
            // count as duplicates and emit nothing, leaving the index unchanged.
            if (waveElevationPointsList.Contains(points))
                return string.Empty;
            else
                waveElevationPointsList.Add(points);

            StringBuilder sb = new();
            sb.AppendLine($@"{OffBodyPointsConceptName}.OffbodyPoints.Add(new OffbodyPoint());");
            sb.AppendLine($@"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].{nameof(points.X)} = {points.X};");
            sb.AppendLine($@"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].{nameof(points.Y)} = {points.Y};");
            sb.AppendLine($@"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].{nameof(points.Z)} = {points.Z};");
            sb.AppendLine($@"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].IsWaveElevationPoint = true;"); // Hardcode this to true because the concept is WaveElevationPoints
            offbodyPointIndex++;
            // Stored after every add so a later block for the same loading condition continues
            // from this index and skips the header.
            Translator.Workspace.LoadingConditionToOffBodyPointsCountDictionary[loadingCondition] = offbodyPointIndex;

            return sb.ToString();
        }

        /// <summary>
        /// Generic helper method to check if OffbodyPoints exist for a given concept type and loading condition.
        /// </summary>
        /// <param name="conceptType">The concept type to search for (e.g., "WadamOffbodyPoints", "WasimOffbodyPoints")</param>
        /// <param name="pattern">Regular expression pattern with one capture group containing the referenced property name</param>
        /// <param name="referencedPropertyName">The property name to match against the captured group</param>
        /// <returns>True if OffbodyPoints exist for the specified property, false otherwise</returns>
        private static bool DoesOffbodyPointsExist(string conceptType, string pattern, string referencedPropertyName)
        {
            // Only the first block of the given type is examined, so a matching block later in the
            // list is not found.
            ConceptBlock? conceptBlock = Translator.ConceptBlocks.Find(cb => cb.ConceptType == conceptType);

            if (conceptBlock is null || conceptBlock.BlockLines.Count == 0)
                return false;

            // Check only the first line
            string firstLine = conceptBlock.BlockLines.First();
            Match match = Regex.Match(firstLine, pattern);

            // Check if the referenced property name matches
            return match.Success && referencedPropertyName == match.Groups[1].Value;
        }

        /// <summary>
        /// Check if WadamOffbodyPoints is defined for a loading condition
        /// </summary>
        private bool DoesWadamOffbodyPointsExist()
        {
            return DoesOffbodyPointsExist("WadamOffbodyPoints", @"WadamOffbodyPoints\(([^,]+),", loadingCondition);
        }

        /// <summary>
        /// Check if WasimOffbodyPoints is defined for a WasimSetupActivity
        /// </summary>
        private bool DoesWasimOffbodyPointsExist()
        {
            // Captures everything inside the parentheses, so it matches only when the constructor
            // has a single argument equal to the setup name.
            return DoesOffbodyPointsExist("WasimOffbodyPoints", @"WasimOffbodyPoints\(([^)]+)\)", wasimSetup);
        }

        /// <summary>
        /// Retrieves the count of WaveElevationPoints that belong to the same LoadingCondition.
        /// </summary>
        /// <param name="loadingConditionToMatch"></param>
        /// <returns>count of UniqueWaveElevationPoints and UniqueWasimAnalysisCount</returns>
        private (int WaveElevationCount, int UniqueWasimAnalysisCount) GetWaveElevationCountBelongingToSameLoadingCondition(string loadingConditionToMatch)
        {
            // Find all WaveElevationPoints concepts that have at least one addPoint
            List<ConceptBlock> waveElevationPoints = Translator.ConceptBlocks.FindAll(
                cb => cb.ConceptType == "WaveElevationPoints" && cb.BlockLines.FindAll(bl => bl.Contains(".addPoint")).Count > 0);

            int waveElevationPointsCount = 0;
            HashSet<string> uniqueWasimActivityNames = [];
            foreach (ConceptBlock waveElevationPointsConcept in waveElevationPoints)
            {
                // The lazy group captures the text up to the first closing parenthesis as the
                // WasimAnalysis name.
                Match regexMatch = Regex.Match(waveElevationPointsConcept.BlockLines[0], @"WaveElevationPoints\((.*?)\)");
                if (regexMatch.Success)
                {
                    // Extract the WasimActivity name and find the corresponding WasimAnalysis concept
                    string? wasimActivity = regexMatch.Groups[1].Value;
                    ConceptBlock? wasimAnalysisConcept = Translator.ConceptBlocks.Find(
                                            cb => cb.ConceptType == "WasimAnalysis" && cb.ConceptName == wasimActivity);

                    // If the WasimAnalysis concept is found, check if it belongs to the same LoadingCondition
                    if (wasimAnalysisConcept is not null)
                    {
                        // Check if the WasimAnalysis concept has a setLoadingCondition method with the same loadingConditionToMatch
                        if (wasimAnalysisConcept.BlockLines.Any(line => line.Contains(".setLoadingCondition") && line.Contains("(" + loadingConditionToMatch + ")")))
                        {
                            // Count the number of addPoint in the WaveElevationPoints concept
                            int count = waveElevationPointsConcept.BlockLines.Count(line => line.Contains(".addPoint"));
                            waveElevationPointsCount += count;

                            // If the WaveElevationPoints concept has one or more addPoints, add it to the uniqueWasimActivity collection
                            if (count > 0)
                                uniqueWasimActivityNames.Add(wasimActivity);

                        }
                    }
                }
            }
            return (waveElevationPointsCount, uniqueWasimActivityNames.Count);
        }

    }
}
