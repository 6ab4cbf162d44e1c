/*
 * Turns a strip model's calls into a RollDampingModel script that is built up over several calls
 * and not returned at once. The constructor finds the hydro model behind the given model and opens
 * a StringBuilder in Translator.HydroModel.StripModelToTranslationDict. setRollDampingMethod and
 * addStrip append to that buffer, and setKidTag returns its text. setXFirstStripBow and
 * setPositiveXDirection set the shared cursor and direction that addStrip reads, so they must run
 * before the strips are added. If no hydro model is found, or the direction check fails, there is
 * no buffer and the later calls emit nothing.
 */
using System.Globalization;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class StripModel : H4ConceptBase
{
    /// <summary>
    /// Reported when the input asks for Tanaka-Kato, which is then translated to the barge hull
    /// type.
    /// </summary>
    private const string TanakaKatoMethodLimitationMessage = "Tanaka-Kato is no longer supported, the method is set to ITTC for barge hull. Note that a strip model of\r\n                                                                        type Tanaka-Kato which is running through in HydroD 4.10 may fail in new version of HydroD where the ITTC\r\n                                                                        model is used.";

    public StripModel()
    {
        LineTranslators.Add("setRollDampingMethod", TranslateMethod_setRollDampingMethod);
        LineTranslators.Add("setForwardSpeed", TranslateMethod_setForwardSpeed);
        LineTranslators.Add("setXFirstStripBow", TranslateMethod_setXFirstStripBow);
        LineTranslators.Add("setPositiveXDirection", TranslateMethod_setPositiveXDirection);
        LineTranslators.Add("addStrip", TranslateMethod_addStrip);
        LineTranslators.Add("setKidTag", TranslateMethod_setKidTag);
    }

    /// <summary>
    /// dataInfo is the id of the model the strips belong to. The panel mapping is recorded even
    /// when no hydro model is found, but the buffer and the hydro-model mapping are created only on
    /// success. Always returns an empty string, since the script comes out later through setKidTag.
    /// </summary>
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        string panelId = dataInfo;
        Translator.HydroModel.StripModelToPanelModelDict[conceptName] = panelId;
        string? hydroModelName = GetHydroModelNameFromModelName(panelId);
        if (!string.IsNullOrEmpty(hydroModelName))
        {
            StringBuilder ts = new();
            ts.AppendLine($"{conceptName} = new RollDampingModel({hydroModelName}, \"{conceptName}\");");
            Translator.HydroModel.StripModelToHydroModelDict[conceptName] = hydroModelName;
            Translator.HydroModel.StripModelToTranslationDict[conceptName] = ts;
        }
        return string.Empty;
    }

    public string TranslateMethod_setRollDampingMethod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // A missing buffer means the constructor found no hydro model or the direction check
        // removed the entry, so the call is ignored.
        if (!Translator.HydroModel.StripModelToTranslationDict.TryGetValue(conceptName, out StringBuilder? ts))
        {
            return string.Empty;
        }

        if (ts == null)
        {
            return string.Empty;
        }

        // Tanaka-Kato falls back to the barge hull and is reported; any value other than these
        // three appends nothing.
        if (dataInfo.Equals("TanakaKatoMethod"))
        {
            AddNotSupportedInfo("StripModel->setRollDampingMethod(TanakaKatoMethod)", TanakaKatoMethodLimitationMessage);
            ts.AppendLine($"{conceptName}.ShipHullType = ShipHullType.Barge;");
        }
        else if (dataInfo.Equals("ITTCConventionalHull"))
        {
            ts.AppendLine($"{conceptName}.ShipHullType = ShipHullType.Conventional;");
        }
        else if (dataInfo.Equals("ITTCBargeHull"))
        {
            ts.AppendLine($"{conceptName}.ShipHullType = ShipHullType.Barge;");
        }

        return string.Empty;
    }

    public string TranslateMethod_setForwardSpeed(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // The speed never goes into the buffer; it is stored per hydro model with its units
        // translated, found through the mapping the constructor made.
        if (Translator.HydroModel.StripModelToHydroModelDict.TryGetValue(conceptName, out string? hydroModelName))
        {
            Translator.Workspace.HydroModelToRollDampingVelocityDict[hydroModelName] = UnitTranslator.Translate(dataInfo);
        }

        return string.Empty;
    }

    public string TranslateMethod_setXFirstStripBow(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Only the number is kept and the unit is dropped; the value becomes the starting cursor
        // for addStrip.
        Tuple<double, string> valueUnit = GetValueUnit(dataInfo);
        Translator.HydroModel.CurrentStripBowX = valueUnit.Item1;
        return string.Empty;
    }

    public string TranslateMethod_setPositiveXDirection(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        bool positiveBowToSter = dataInfo.Equals("true");
        Translator.HydroModel.StripModelPositiveXDirection = positiveBowToSter;

        // Relational < binds tighter than !=, so the flag is compared with ApX < FpX. When they
        // disagree, the limitation is reported and the buffer is removed, so every later call on
        // this strip model emits nothing.
        if (positiveBowToSter != Translator.HydroModel.ApX < Translator.HydroModel.FpX)
        {
            AddLimitationInfo("StripModel->setPositiveXDirection()", "The bow to stern direction is conflicting to the APx and FPx positions of the HydroModel.");
            Translator.HydroModel.StripModelToTranslationDict.Remove(conceptName);
        }
        return string.Empty;
    }

    public string TranslateMethod_addStrip(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder? ts = null;
        if (!Translator.HydroModel.StripModelToTranslationDict.TryGetValue(conceptName, out ts))
        {
            return string.Empty;
        }

        if (ts == null)
        {
            return string.Empty;
        }

        string[] parameters = GetParameters(dataInfo);
        string position = UnitTranslator.Translate(parameters[0].Trim());
        string bilgeRadius = UnitTranslator.Translate(parameters[1].Trim());
        string stripType = parameters[2];
        Tuple<double, string> positionValueUnit = GetValueUnit(position);
        string unit_Position = UnitTranslator.Translate(positionValueUnit.Item2);

        // The counter is increased before it is read, so each strip writes to the next index.
        Translator.HydroModel.StripIndex += 1;
        int stripIndex = Translator.HydroModel.StripIndex;
        double startX = 0;
        double stopX = 0;
        double stepX = positionValueUnit.Item1;
        // Each strip covers its length from the cursor and moves the cursor. With CurrentStripBowX
        // at 100 and a length of 5, the positive direction gives From 95 and To 100 and leaves the
        // cursor at 95. The other direction gives From 100 and To 105 and leaves it at 105.
        if (Translator.HydroModel.StripModelPositiveXDirection)
        {
            stopX = Translator.HydroModel.CurrentStripBowX;
            Translator.HydroModel.CurrentStripBowX -= positionValueUnit.Item1;
            startX = Translator.HydroModel.CurrentStripBowX;
        }
        else
        {
            startX = Translator.HydroModel.CurrentStripBowX;
            Translator.HydroModel.CurrentStripBowX += positionValueUnit.Item1;
            stopX = Translator.HydroModel.CurrentStripBowX;
        }

        Translator.HydroModel.Strips.Add(new Tuple<double, double>(startX, stopX));

        ts.AppendLine($"{conceptName}.StripSections.Add(new StripInterval());");
        ts.AppendLine($"{conceptName}.StripSections[{stripIndex}].From = {startX.ToString(CultureInfo.InvariantCulture)} {unit_Position};");
        ts.AppendLine($"{conceptName}.StripSections[{stripIndex}].To = {stopX.ToString(CultureInfo.InvariantCulture)} {unit_Position};");
        ts.AppendLine($"{conceptName}.StripSections[{stripIndex}].Step = {stepX.ToString(CultureInfo.InvariantCulture)} {unit_Position};");

        AddNotSupportedInfo("StripModel->addStrip()", "The bilge radius is no longer needed and the strip type is always StripTypeAuto.");

        return string.Empty;
    }

    public string TranslateMethod_setKidTag(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder? ts = null;
        if (!Translator.HydroModel.StripModelToTranslationDict.TryGetValue(conceptName, out ts))
        {
            return string.Empty;
        }

        if (ts == null)
        {
            return string.Empty;
        }

        // Returns the whole buffer built so far; this is where the strip model's script reaches
        // the output. The entry stays in the dictionary.
        return ts.ToString();
    }

    /// <summary>
    /// Looks up the model name as a panel model first. Otherwise it scans backwards from element
    /// model to section model, then from section model to hydro model, taking the first match at
    /// each step. Returns null when the section step finds nothing; FirstOrDefault then gives a
    /// default pair whose Key is null.
    /// </summary>
    public static string? GetHydroModelNameFromModelName(string modelName)
    {
        if (Translator.HydroModel.PanelModelToHydroModelDict.TryGetValue(modelName, out string? hydroModelName))
        {
            return hydroModelName;
        }

        var sectionModel = Translator.Workspace.SectionModelToElementModelDictionary.FirstOrDefault(kvp => kvp.Value == modelName).Key;
        if (sectionModel == null)
        {
            return null;
        }

        hydroModelName = Translator.Workspace.HydroModelToSectionModelDictionary.FirstOrDefault(kvp => kvp.Value == sectionModel).Key;
        return hydroModelName;
    }
}
