/*
 * Emits a Torsethaugen spectrum under the workspace water folder, appending the water-folder
 * creation lines first because the constructor refers to WaterFolder. Hs and Tp are the first two
 * parameters, copied as given.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class Torsethaugen : H4ConceptBase
{
    public Torsethaugen()
    {
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        StringBuilder ts = new();
        Translator.Workspace.AppendCreateScripts_Water(ts);
        ts.AppendLine($"{conceptName} = new TorsethaugenSpectrum({Translator.Workspace.WaterFolder}, \"{conceptName}\");");
        ts.AppendLine($"{conceptName}.Hs = {parameters[0]};");
        ts.AppendLine($"{conceptName}.Tp = {parameters[1]};");
        return ts.ToString();
    }
}
