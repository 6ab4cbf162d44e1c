/*
 * Translates script calls on an additional restoring matrix into a target RestoringMatrix.
 * TranslateConstructor appends the shared additional-matrix creation scripts, then creates the
 * matrix under the loading condition mapped from dataInfo. Unlike the damping matrices, it sets no
 * matrix type. Every registered term setter writes one cell of RestoringMatrixTable.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class AdditionalRestoringMatrix : H4ConceptBase
{
    public AdditionalRestoringMatrix()
    {
        LineTranslators.Add("setTranslationalTerm", TranslateMethod_setTranslationalTerm);
        LineTranslators.Add("setRotationalTerm", TranslateMethod_setRotationalTerm);
        LineTranslators.Add("setCoupledTerm", TranslateMethod_setCoupledTerm);
    }
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var stringBuilder = new StringBuilder();
        Translator.HydroModel.AppendCreateScripts_AdditionalMatrices(dataInfo, stringBuilder);
        var loadingConditionName = Translator.HydroModel.LoadingConditionToAdditionalMatricesDict[dataInfo];
        stringBuilder.AppendLine($"{conceptName} = new RestoringMatrix({loadingConditionName}, \"{conceptName}\");");
        return stringBuilder.ToString();
    }
    
    /// <summary>
    /// Converts the 1-based indices to 0-based and passes the value through UnitTranslator, so
    /// parameters 3, 3 and v set cell [2,2]. An index that is not an integer makes int.Parse throw.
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
        var t = GetMatrixComponents(dataInfo);
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{conceptName}.RestoringMatrixTable[{t.Item1},{t.Item2}] = {t.Item3};");
        return stringBuilder.ToString();
    }


    /// <summary>
    /// Identical to the translational handler: the row and column in dataInfo, not the setter name,
    /// choose the cell.
    /// </summary>
    public string TranslateMethod_setRotationalTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        var t = GetMatrixComponents(dataInfo);
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{conceptName}.RestoringMatrixTable[{t.Item1},{t.Item2}] = {t.Item3};");
        return stringBuilder.ToString();
    }

    public string TranslateMethod_setCoupledTerm(string conceptName,
        string dataInfo, string cleanJsFilePath, string? workspaceFolderPath)
    {
        var t = GetMatrixComponents(dataInfo);
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{conceptName}.RestoringMatrixTable[{t.Item1},{t.Item2}] = {t.Item3};");
        return stringBuilder.ToString();
    }

}
