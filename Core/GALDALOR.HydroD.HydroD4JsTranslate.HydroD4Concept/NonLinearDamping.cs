/*
 * Translates a nonlinear damping concept whose constructor argument names a loading condition. The
 * object is created under that loading condition's additional matrices concept. The pitch and roll
 * setters copy their argument text unchanged into Pitch and Roll assignments.
 */
using System.Text;
using String=System.String;
using System;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class NonLinearDamping : H4ConceptBase
    {
        public NonLinearDamping()
        {
            LineTranslators.Add("setPitchDampingCoefficient", TranslateMethod_setPitchDampingCoefficient);
            LineTranslators.Add("setRollDampingCoefficient", TranslateMethod_setRollDampingCoefficient);
        }

        public override string TranslateConstructor( string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath )
        {
            StringBuilder sb = new StringBuilder();

            // Check if we have the additional matrices already
            Translator.HydroModel.AppendCreateScripts_AdditionalMatrices(dataInfo, sb);
            // The lookup uses the raw dataInfo text as the loading condition key, the same key
            // passed to AppendCreateScripts_AdditionalMatrices just above.
            string additionalMatrixes = Translator.HydroModel.LoadingConditionToAdditionalMatricesDict[dataInfo];
              
            sb.AppendLine($"{conceptName} = new NonLinearDamping({additionalMatrixes}, \"{conceptName}\");");

            return sb.ToString();
        }

        /// <summary>
        /// This method is static and stateless; unlike the constructor, it reads nothing from
        /// Translator.
        /// </summary>
        public static string TranslateMethod_setPitchDampingCoefficient(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.Pitch = {dataInfo};");
            return sb.ToString();
        }

         public static string TranslateMethod_setRollDampingCoefficient(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.Roll = {dataInfo};");
            return sb.ToString();
        }
    } 
}
