/*
 * Translates script calls on an additional damping matrix into assignments on a target
 * DampingMatrix. TranslateConstructor emits the shared additional-matrix creation scripts, then a
 * DampingMatrix under the loading condition found for dataInfo, with its type set to first and
 * second order. The period, frequency and wave length setters produce no output and only record a
 * not-supported note. Every term setter writes one cell of DampingMatrixTable through
 * GetMatrixComponents.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;
/* 
 * The Translation functions only considers the 1st and 2nd order damping matrices, and
 * neglects the waveLength and wave Angle dependency.
 */
public class AdditionalDampingMatrix : H4ConceptBase
{
    public AdditionalDampingMatrix()
    {
        LineTranslators.Add("setPeriod", TranslateMethod_setPeriod);
        LineTranslators.Add("setFrequency", TranslateMethod_setFrequency);
        LineTranslators.Add("setWaveLength", TranslateMethod_setWaveLength);
        LineTranslators.Add("setTranslationalTerm", TranslateMethod_setTranslationalTerm);
        LineTranslators.Add("setRotationalTerm", TranslateMethod_setRotationalTerm);
        LineTranslators.Add("setCoupledTerm", TranslateMethod_setCoupledTerm);
    }
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var stringBuilder = new StringBuilder();
        Translator.HydroModel.AppendCreateScripts_AdditionalMatrices(dataInfo, stringBuilder);
        var loadingConditionName = Translator.HydroModel.LoadingConditionToAdditionalMatricesDict[dataInfo];
        stringBuilder.AppendLine($"{conceptName} = new DampingMatrix({loadingConditionName}, \"{conceptName}\");");
        stringBuilder.AppendLine($"{conceptName}.MatrixType = DampingMatrixType.FirstAndSecondOrder;");
        return stringBuilder.ToString();
    }

    public string TranslateMethod_setPeriod(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        // Returning an empty string means nothing is emitted for this call, and the note added by
        // AddNotSupportedInfo is its only trace. The frequency and wave length handlers below work
        // the same way and reuse this message.
        AddNotSupportedInfo("AdditionalDampingMatrix->setPeriod()", "The additional damping matrices are no longer specified for a certain wave period");
        return String.Empty;
    }
    public string TranslateMethod_setFrequency(string conceptName,
            string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        AddNotSupportedInfo("AdditionalDampingMatrix->setFrequency()", "The additional damping matrices are no longer specified for a certain wave period");
        return String.Empty;
    }
    public string TranslateMethod_setWaveLength(string conceptName,
            string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        AddNotSupportedInfo("AdditionalDampingMatrix->setWaveLength()", "The additional damping matrices are no longer specified for a certain wave period");
        return String.Empty;
    }
    
    /// <summary>
    /// Turns the script's 1-based row and column into 0-based table indices and passes the value
    /// text through UnitTranslator. For example, parameters 2, 6 and v give (1, 5, translated v).
    /// int.Parse throws on text that is not an integer, so a malformed index stops the translation
    /// of this line.
    /// </summary>
    private Tuple<int,int,string> GetMatrixComponents(string dataInfo) {
        var parameters = GetParameters(dataInfo);
        var i = (int.Parse(parameters[0])-1);
        var j = (int.Parse(parameters[1])-1);
        var val = UnitTranslator.Translate(parameters[2]);
        return new (i, j, val);
    }

    public string TranslateMethod_setTranslationalTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        // The translational, rotational and coupled handlers emit the same assignment. Which cell
        // is set depends only on the indices in dataInfo, not on which setter was called.
        var t = GetMatrixComponents(dataInfo);
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{conceptName}.DampingMatrixTable[{t.Item1},{t.Item2}] = {t.Item3};");
        return stringBuilder.ToString();
    }

    public string TranslateMethod_setRotationalTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        var t = GetMatrixComponents(dataInfo);
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{conceptName}.DampingMatrixTable[{t.Item1},{t.Item2}] = {t.Item3};");
        return stringBuilder.ToString();
    }

    public string TranslateMethod_setCoupledTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        var t = GetMatrixComponents(dataInfo);
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{conceptName}.DampingMatrixTable[{t.Item1},{t.Item2}] = {t.Item3};");
        return stringBuilder.ToString();
    }

}
