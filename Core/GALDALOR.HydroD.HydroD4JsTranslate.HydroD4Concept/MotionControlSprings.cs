/*
 * Turns old motion control spring script calls into new script lines. The constructor call becomes
 * a MotionControlSprings concept created in its container. Each later call is routed by its old
 * method name, either to a dedicated handler or to a plain property rename.
 */
using String=System.String;
using System;
using GALDALOR.HydroD.HydroModeling;
using Analysis = GALDALOR.HydroD.Analysis;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// Translates motion control springs; the eigenperiods and damping coefficients map one-to-one
    /// onto new property names.
    /// </summary>
    public class MotionControlSprings : H4ConceptBase
    {
        public MotionControlSprings()
        {
         
            // setBowSternType gets its own handler because its value must be mapped to a
            // SpringPosition member rather than copied as written.
            LineTranslators.Add("setBowSternType", TranslateToSpringPosition);

            AddPropertyTranslation("setSurgeEigenPeriod", "EigenperiodSurge");
            AddPropertyTranslation("setSwayEigenPeriod", "EigenperiodSway");
            AddPropertyTranslation("setYawEigenPeriod", "EigenperiodYaw");
            AddPropertyTranslation("setSurgeDampingCoefficient", "DampingCoefficientSurge");
            AddPropertyTranslation("setSwayDampingCoefficient", "DampingCoefficientSway");
            AddPropertyTranslation("setYawDampingCoefficient", "DampingCoefficientYaw");
        }

        /// <summary>
        /// Only the concept name is used here; the constructor arguments in dataInfo are ignored.
        /// </summary>
        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return Translator.TranslationBuilder.GetContainerAndConceptTranslation("MotionControlSprings", conceptName);
        }

        private static string TranslateToSpringPosition(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {         
            // Only the exact text "BowSternTypeBowAndStern" maps to BowAndStern; every other
            // value, including unknown ones, becomes Unspecified.
            var option = dataInfo == "BowSternTypeBowAndStern" ? SpringPosition.BowAndStern : SpringPosition.Unspecified;
            // The value is written as enum text, e.g. SpringPosition.BowAndStern, not as a quoted
            // string.
            return Translator.TranslationBuilder.GetTranslatedPropertyLine("SpringPosition", conceptName, $"{nameof(SpringPosition)}.{option}");
        }
    }
}
