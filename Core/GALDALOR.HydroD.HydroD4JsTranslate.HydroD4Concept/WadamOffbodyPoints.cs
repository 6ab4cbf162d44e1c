/*
 * Turns Wadam off-body points for one loading condition into an OffBodyPoints object that is
 * always named OffBodyPoints1 in the emitted script, whatever the concept name. The constructor
 * stores the loading condition in an instance field and resets the shared point counter. addPoint
 * numbers points from that counter and records, per loading condition, the point count and a point
 * list in the workspace. Because of the field and the counter, addPoint calls must follow their
 * constructor on the same instance, before any other constructor resets the counter. The format
 * decides whether an element model, a grid or a list of given points is set up.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class WadamOffbodyPoints : H4ConceptBase
{
    private const string OffBodyPointsConceptName = "OffBodyPoints1";
    /// <summary>
    /// Set by TranslateConstructor; addPoint uses it as the key for its workspace records.
    /// </summary>
    private string loadingConditionName = null!;

    public WadamOffbodyPoints()
    {
        LineTranslators.Add("setModelTranslation", TranslateMethod_setModelTranslation);
        LineTranslators.Add("setMinPoint", TranslateMethod_setMinPoint);
        LineTranslators.Add("setMaxPoint", TranslateMethod_setMaxPoint);
        LineTranslators.Add("setNoSteps", TranslateMethod_setNoSteps);
        LineTranslators.Add("addPoint", TranslateMethod_addPoint);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        Translator.HydroModel.OffbodyPointIndex = 0;
        var parameters = GetParameters(dataInfo);

        StringBuilder ts = new();
        string loadingConditionId = parameters[0].Trim();
        string formatId = parameters[1].Trim();
        loadingConditionName = loadingConditionId;
        // The indexer overwrites, so the last format seen for a loading condition wins.
        Translator.Workspace.LoadingConditionToWadamOffBodyPointsType[loadingConditionId] = formatId;
        ts.AppendLine($"{OffBodyPointsConceptName} = new OffBodyPoints({loadingConditionId}, \"{OffBodyPointsConceptName}\");");
        // The mass-file format gets only the constructor line and a not-supported note; a format
        // not listed here also gets only the constructor line.
        if (formatId.Equals("ElementEnumsMassFile"))
        {
            AddNotSupportedInfo("WadamOffbodyPoints->ElementEnumsMassFile", "HydroD no longer support Wadam offbody points defined by Wasim mass-file");
        }
        else if (formatId.Equals("ElementEnumsFEMFile"))
        {
            string handleOrFilepath = parameters[2].Trim();
            string elementModelName = TranslateToElementModelConstructor(ts, conceptName, formatId, handleOrFilepath, cleanJsFilePath, workspaceFolderPath);
            ts.AppendLine($"{OffBodyPointsConceptName}.ElementModel = DeferredReference(\"/Workspace/Models/{elementModelName}\");");
        }
        else if (formatId.Equals("OffbodyPointsFromGrid"))
        {
            ts.AppendLine($"{OffBodyPointsConceptName}.Type = OffBodyPointsType.PointsGrid;");
        }
        else if (formatId.Equals("OffbodyPointsSpecified"))
        {
            ts.AppendLine($"{OffBodyPointsConceptName}.Type = OffBodyPointsType.Specified;");
        }

        return ts.ToString();
    }

    public string TranslateMethod_setModelTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder ts = new();
        // Rewrites Vector3d(...) calls in the argument as new Direction3D(...).
        string translation = dataInfo.Replace("Vector3d", "new Direction3D");
        ts.AppendLine($"{OffBodyPointsConceptName}.Translation = {translation};");
        return ts.ToString();
    }

    public string TranslateMethod_setMinPoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        // Coordinates pass through UnitTranslator, while setNoSteps copies the step counts as
        // given.
        string x = UnitTranslator.Translate(parameters[0]);
        string y = UnitTranslator.Translate(parameters[1]);

        StringBuilder ts = new();
        ts.AppendLine($"{OffBodyPointsConceptName}.MinPointX = {x};");
        ts.AppendLine($"{OffBodyPointsConceptName}.MinPointY = {y};");
        return ts.ToString();
    }

    public string TranslateMethod_setMaxPoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        string x = UnitTranslator.Translate(parameters[0]);
        string y = UnitTranslator.Translate(parameters[1]);

        StringBuilder ts = new();
        ts.AppendLine($"{OffBodyPointsConceptName}.MaxPointX = {x};");
        ts.AppendLine($"{OffBodyPointsConceptName}.MaxPointY = {y};");
        return ts.ToString();
    }

    public string TranslateMethod_setNoSteps(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        string nox = parameters[0];
        string noy = parameters[1];

        StringBuilder ts = new();
        ts.AppendLine($"{OffBodyPointsConceptName}.NumberOfStepsX = {nox};");
        ts.AppendLine($"{OffBodyPointsConceptName}.NumberOfStepsY = {noy};");
        return ts.ToString();
    }

    public string TranslateMethod_addPoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var point = PointTranslator.Parse(dataInfo);
        string x = point.Item1;
        string y = point.Item2;
        string z = point.Item3;

        StringBuilder ts = new();
        // The counter is read before it is increased, so the points after a reset get indices 0, 1
        // and 2, and the stored count becomes 3. The count entry is overwritten on each point.
        int index = Translator.HydroModel.OffbodyPointIndex;
        Translator.HydroModel.OffbodyPointIndex += 1;
        Translator.Workspace.LoadingConditionToOffBodyPointsCountDictionary[loadingConditionName] = Translator.HydroModel.OffbodyPointIndex;
        ts.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints.Add(new OffbodyPoint());");
        ts.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints[{index}].X = {x};");
        ts.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints[{index}].Y = {y};");
        ts.AppendLine($"{OffBodyPointsConceptName}.OffbodyPoints[{index}].Z = {z};");
        // The list is created on the first point of a loading condition; each point is stored with
        // a true flag and its translated coordinate strings.
        if (Translator.Workspace.LoadingConditionToWadamWasimOffBodyPointsList.TryGetValue(loadingConditionName, out var pointList) == false)
        {
            pointList = new();
            Translator.Workspace.LoadingConditionToWadamWasimOffBodyPointsList[loadingConditionName] = pointList;
        }
        pointList.Add((true, x, y, z));
        return ts.ToString();
    }
}
