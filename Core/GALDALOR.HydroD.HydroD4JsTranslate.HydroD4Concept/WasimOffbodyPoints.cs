/*
 * Translates a WasimOffbodyPoints concept into script lines that add points to an OffBodyPoints1
 * concept under the hydro model and loading condition of its Wasim setup activity.
 * TranslateConstructor runs first. It skips the concept when the loading condition's Wadam points
 * come from a FEM file or a grid, builds the input-to-global transform from waterline, trim and
 * heel, and emits either a new OffBodyPoints concept or a Reference to an existing one. Each
 * addPoint line is then transformed to global coordinates, compared with the points already listed
 * for the loading condition, and emitted only if it is new. The point count and point list for
 * each loading condition live in Translator.Workspace, so point indices continue across activities
 * that share a loading condition.
 */
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons;
using QuantityTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WasimOffbodyPoints : H4ConceptBase
    {
        /// <summary>
        /// Script variable name, used both for the emitted concept and as the last segment of its
        /// workspace reference path.
        /// </summary>
        private const string OffBodyPointsConceptName = "OffBodyPoints1";
        private const string LimitationMessageForElementEnumsFemFile = "When WadamOffbodyPoints from the file type are set in LoadingCondition and WasimOffbodyPoints are" +
                                                                        @" also set in WasimSetupAnalysis, which refers to the LoadingCondition, the translation of the WasimOffbodyPoints
                                                                        will be skipped. In the new version of HydroD, only the specified type of OffbodyPoints can be used for Wasim.";

        private const string LimitationMessageForOffbodyPointsFromGrid = "When points grid type WadamOffbodyPoints are set in LoadingCondition and WasimOffbodyPoints are also set" +
                                                                        @" in WasimSetupAnalysis, which refers to the LoadingCondition, the translation of the WasimOffbodyPoints will be
                                                                        skipped. Only the specified type of OffbodyPoints can be used for Wasim in the new version of HydroD.";

        private const string LimitationMessageForWadamOffbodyPointsSpecified = "When WadamOffbodyPoints of type \"Specified\" are set in LoadingCondition and WasimOffbodyPoints are also" +
                                                                        @" set in WasimSetupAnalysis, which refers to the LoadingCondition, the WasimOffbodyPoints will be merged with the
                                                                        WadamOffbodyPoints in the translation. The number of offbody points in each of the Wasim and Wadam analyses may then
                                                                        be larger in the new version. The user has to manually clean up and remove points that are not needed.";

        private const string LimitationMessageForWasimSetupActivityWasimOffbodyPoints = "When WasimOffbodyPoints are given for more than one WasimSetupActivitiy and the activities are referring" +
                                                                                        @" to the same LoadingCondition, the WasimOffbodyPoints for all the activities will be merged in the translation.
                                                                        The number of offbody points in each of the Wasim analyses may then be larger in the new version. The user has to
                                                                        manually clean up and remove points that are not needed.";
        /// <summary>
        /// Set by the constructor when the loading condition's Wadam points are of a skipped type,
        /// and makes every following addPoint line emit nothing.
        /// </summary>
        private bool skipTranslation;
        /// <summary>
        /// Index of the next entry in OffbodyPoints. It starts from the count already stored for
        /// the loading condition, not from zero.
        /// </summary>
        private int offbodyPointIndex;

        private string loadingConditionName;
        /// <summary>
        /// Built once per constructor call and applied to every addPoint coordinate.
        /// </summary>
        private Matrix3D inputToGlobalTransform;

        public WasimOffbodyPoints()
        {
            LineTranslators.Add("addPoint", TranslateMethod_addPoint);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // dataInfo names the Wasim setup activity, and its loading condition is the key for
            // all the shared workspace entries used below.
            var loadingConditionId = Translator.Workspace.WasimSetupActivityToLoadingConditionDictionary[dataInfo];

            if (Translator.Workspace.LoadingConditionToWadamOffBodyPointsType.TryGetValue(loadingConditionId, out var offBodyType))
            {
                skipTranslation = offBodyType == "ElementEnumsFEMFile" || offBodyType == "OffbodyPointsFromGrid";
                if (skipTranslation)
                {
                    // Returning here leaves skipTranslation true, so the addPoint lines that
                    // follow are dropped.
                    AddNotSupportedInfo(offBodyType);
                    return string.Empty;   
                }
            }
            // Clears a skip flag left by an earlier constructor call on this instance before the
            // state is rebuilt.
            skipTranslation = false;
            offbodyPointIndex = 0;

            var hydroModelId = Translator.Workspace.LoadingConditionToHydroModelDictionary.GetValueOrDefault(loadingConditionId, "HydroModel1");
            // Continues numbering after the points already written for this loading condition. For
            // example, a stored count of 3 makes the first new point OffbodyPoints[3].
            offbodyPointIndex = Translator.Workspace.LoadingConditionToOffBodyPointsCountDictionary.GetValueOrDefault(loadingConditionId, 0);

            loadingConditionName = loadingConditionId;

            // Creates the shared point list on first use, so AddNewPoint can append to it without
            // checking.
            if (!Translator.Workspace.LoadingConditionToWadamWasimOffBodyPointsList.TryGetValue(loadingConditionName, out _))
            {
                Translator.Workspace.LoadingConditionToWadamWasimOffBodyPointsList[loadingConditionName] = new List<(bool, string x, string y, string z)>();
            }

            var (wl, trim, heel) = Translator.Workspace.LoadingConditionToWaterLineZAndTrimAngleDictionary[loadingConditionName];
            // Heel, trim and waterline arrive as unit-bearing strings and are converted to degrees
            // and meters before they are passed to the transform helper.
            var heelInDeg = UnitTranslator.ConvertToTargetUnit(heel, "deg", typeof(Angle));
            var trimInDeg = UnitTranslator.ConvertToTargetUnit(trim, "deg", typeof(Angle));
            var wlInMeter = UnitTranslator.ConvertToTargetUnit(wl, "m", typeof(Length));

            // Maps addPoint coordinates from the input system, set by heel, trim and waterline, to
            // global coordinates. This matches the Global coordinate system type set on a newly
            // created concept.
            inputToGlobalTransform = TransformationHelper.CreateInputToGlobalTransform(heelInDeg, trimInDeg, 0d, wlInMeter);

            var offBodyConceptReference = $"{OffBodyPointsConceptName} = Reference(\"/Workspace/HydroModels/" +
                                          $"{hydroModelId}/{loadingConditionName}/{OffBodyPointsConceptName}\");{Environment.NewLine}";

            // A nonzero count means an earlier translation already created OffBodyPoints1 for this
            // loading condition. This script therefore binds the variable to that concept through
            // a Reference instead of creating a second one.
            if (offbodyPointIndex != 0)
            {
                return offBodyConceptReference;
            }

            // The first writer for a loading condition creates the concept as Specified points
            // given in global coordinates.
            return $"{OffBodyPointsConceptName} = new OffBodyPoints({loadingConditionId}, \"{OffBodyPointsConceptName}\");" +
                   $"{Environment.NewLine}{OffBodyPointsConceptName}.Type = OffBodyPointsType.Specified;" +
                   $"{Environment.NewLine}{OffBodyPointsConceptName}.SpecifiedOffbodyPointsCoordinateSystemType = SpecifiedOffbodyPointsCoordinateSystemType.Global;" +
                   $"{Environment.NewLine}";
        }

        private string TranslateMethod_addPoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (skipTranslation)
            {
                return string.Empty;
            }

            // When the conceptName=addPoint
            // use the dataInfo, which gives points directly as a string like
            //[0.0 m, 0.0 m, 0.0 m]
            var threeDPoints = ParseAndTransformPoints(dataInfo);

            // Duplicates are detected on the transformed, formatted coordinates. A point equal to
            // an existing Wadam or Wasim point is not written again, and only a limitation note is
            // recorded.
            if (PointExistsInWadamWasimOffBodyPointsList(threeDPoints, out var isWadamOrWasim))
            {
                // A true flag selects the Wadam "Specified" merge note. A false flag, which is
                // what AddNewPoint stores, selects the note about several Wasim setup activities
                // sharing one loading condition.
                if (isWadamOrWasim)
                {
                    AddLimitationInfo("WadamOffbodyPoints->Specified", LimitationMessageForWadamOffbodyPointsSpecified);
                }
                else
                {
                    AddLimitationInfo("WasimSetupActivity->WasimOffbodyPoints", LimitationMessageForWasimSetupActivityWasimOffbodyPoints);
                }
                return string.Empty;
            }

            return AddNewPoint(threeDPoints);
        }

        private Point3D ParseAndTransformPoints(string dataInfo)
        {
            var (x, y, z) = PointTranslator.ToDouble(PointTranslator.Parse(dataInfo));
            // The returned point is already in global coordinates, so later comparison and output
            // use global values.
            return inputToGlobalTransform.Transform(new Point3D(x, y, z));
        }

        private bool PointExistsInWadamWasimOffBodyPointsList(Point3D threeDPoints, out bool isWadamOrWasim)
        {
            isWadamOrWasim = false;
            // The comparison uses the same formatting as AddNewPoint, so values match only when
            // their invariant strings are identical. For example, 1.5 and 1.50000001 format
            // differently and count as different points.
            var (xStrVal, yStrVal, zStrVal) = FormatPoint3D(threeDPoints);

            if (Translator.Workspace.LoadingConditionToWadamWasimOffBodyPointsList.TryGetValue(loadingConditionName, out var offBodyPoints))
            {

                var point = offBodyPoints.FirstOrDefault(point => point.x == xStrVal && point.y == yStrVal && point.z == zStrVal);

                // Any match other than the default tuple means the point is present. A missing
                // list for the loading condition, or no match, returns false.
                if (point != default)
                {
                    isWadamOrWasim = point.isWadamOffBodyPoint;
                    return true;
                }
            }
          
            return false;
        }

        private string AddNewPoint(Point3D threeDPoints)
        {
            var (xString, yString, zString) = FormatPoint3D(threeDPoints);

            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("OffBodyPoints1.OffbodyPoints.Add(new OffbodyPoint());");
            stringBuilder.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].X = {xString};");
            stringBuilder.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].Y = {yString};");
            stringBuilder.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints[{offbodyPointIndex}].Z = {zString};");
            // The index is advanced only after the four lines are built, so they all address the
            // new entry. The new count is then stored, so later translations for this loading
            // condition continue from it.
            offbodyPointIndex += 1;

            Translator.Workspace.LoadingConditionToOffBodyPointsCountDictionary[loadingConditionName] = offbodyPointIndex;
            // Stored with a false flag, so a later duplicate of this point reports the Wasim merge
            // note rather than the Wadam one.
            Translator.Workspace.LoadingConditionToWadamWasimOffBodyPointsList[loadingConditionName].Add((false, xString, yString, zString));

            return stringBuilder.ToString();
        }

        private static (string, string, string) FormatPoint3D(Point3D point)
        {
            // Invariant culture keeps a period as the decimal separator in any locale. For
            // example, 2.5 becomes "2.5 m".
            var xString = point.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " m";
            var yString = point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + " m";
            var zString = point.Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + " m";
            return (xString, yString, zString);
        }

        private void AddNotSupportedInfo(string offBodyType)
        {
            // From TranslateConstructor, only the two types tested there reach this switch. Any
            // other value throws ArgumentException.
            var message = offBodyType switch
            {
                "ElementEnumsFEMFile" => LimitationMessageForElementEnumsFemFile,
                "OffbodyPointsFromGrid" => LimitationMessageForOffbodyPointsFromGrid,
                _ => throw new ArgumentException("Unsupported type: " + offBodyType),
            };

            AddNotSupportedInfo("WadamOffbodyPoints->" + offBodyType, message);
        }
    }
}
