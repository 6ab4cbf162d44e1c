/*
 * Translates rudder concepts. Two setters map straight onto renamed properties, and
 * setRudderCharacteristics becomes a deferred reference to a RudderCharacteristic concept.
 * setOrigin is split into OriginX, OriginY and OriginZ property lines. The constructor translation
 * comes from the shared TranslationBuilder.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class Rudder : H4ConceptBase
    {
        public Rudder()
        {
            AddPropertyTranslation("setArea", "RudderArea");
            AddPropertyTranslation("setLiftCoefficient", "LiftCoefficient");
            TranslateDeferredFReference();
            LineTranslators.Add("setOrigin", TranslateToOriginCoordinates);
        }

        private void TranslateDeferredFReference()
        {
            // The referenced name goes through RudderCharacteristics.TransformName so it matches
            // the name that class gives the concept it translates.
            LineTranslators.Add("setRudderCharacteristics", (conceptName, value, _, _) => 
                Translator.TranslationBuilder.GetDeferredReferenceLine(
                    "RudderCharacteristic",
                    conceptName,
                    "RudderCharacteristic", RudderCharacteristics.TransformName(value)));
        }

        public override string TranslateConstructor(string conceptName, string dataInfo,
            string cleanJsFilePath, string workspaceFolderPath)
        {
            return Translator.TranslationBuilder.GetContainerAndConceptTranslation("Rudder",
                conceptName, dataInfo);
        }

        private string TranslateToOriginCoordinates(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var (success, point) = GetPointCoordinates(dataInfo);
            // When no point can be read, the input text is returned unchanged as the translation.
            if (!success) return dataInfo;

            var sb = new StringBuilder();
            Translator.TranslationBuilder.AppendTranslatedPropertyLine(sb, "OriginX", conceptName, point[0]);
            Translator.TranslationBuilder.AppendTranslatedPropertyLine(sb, "OriginY", conceptName, point[1]);
            Translator.TranslationBuilder.AppendTranslatedPropertyLine(sb, "OriginZ", conceptName, point[2]);
            return sb.ToString();
        }

        public static (bool, string[]) GetPointCoordinates(string dataInfo)
        {
            // The lazy .*? also lets prefixes such as "Point3D" match, and the group captures the
            // text inside the first parentheses after "Point". For example, "Point(1 m, 2 m, 3 m)"
            // yields "1 m", " 2 m", " 3 m", untrimmed. Three or more parts count as success, and
            // the caller reads only the first three.
            var match = Regex.Match(dataInfo, @"Point.*?\(([^)]*)\)");
            if (!match.Success) return (false, null);

            var point = match.Groups[1].Value.Split(',');
            return (point.Length >= 3, point);
        }
    }
}
