/*
 * Translates rudder characteristic concepts, renaming each from RudderCharacteristics to
 * RudderCharacteristic and mapping the K1, K2, K3, MaxAngle and AngularVelocity setters onto
 * properties. Only the angular velocity value is transformed, from rad/s to deg/s.
 */
using System;
using System.Globalization;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class RudderCharacteristics : H4ConceptBase
    {
        public RudderCharacteristics()
        {
            AddPropertyTranslation("setK1", "K1", null, TransformName);
            AddPropertyTranslation("setK2", "K2", null, TransformName);
            AddPropertyTranslation("setK3", "K3", null, TransformName);
            AddPropertyTranslation("setMaxAngle", "MaxAngle", null, TransformName);
            AddPropertyTranslation("setAngularVelocity", "AngularVelocity",
                TransformAngularVelocityValue, TransformName);
        }
        public override string TranslateConstructor(string conceptName, string dataInfo,
            string cleanJsFilePath, string workspaceFolderPath)
        {
            return Translator.TranslationBuilder.GetContainerAndConceptTranslation("RudderCharacteristic", 
                TransformName(conceptName), "Properties"
            );
        }

        /// <summary>
        /// Replaces every occurrence of the substring, so "RudderCharacteristics1" becomes
        /// "RudderCharacteristic1", and names without it pass through as they are. Rudder calls the
        /// same method, so both sides produce the same name.
        /// </summary>
        internal static string TransformName(string conceptName)
        {
            return conceptName.Replace("RudderCharacteristics", "RudderCharacteristic");
        }
        
        internal static string TransformAngularVelocityValue(string originalStringValue)
        {
            string ConvertWithoutSmallFractions(double value)
            {
                // If the value is very close to zero, return "0"
                return Math.Abs(value) < 1e-10
                    ? "0"
                    : value.ToString("0.##", CultureInfo.InvariantCulture);
            }

            // Expects the value and unit separated by one space. For example, "0.5 rad/s" gives
            // 0.5 × 180 / π ≈ 28.648, formatted as "28.65 deg/s". Any other unit, or a number that
            // does not parse, is returned unchanged.
            var parts = originalStringValue.Split(' ');
            if (parts.Length > 1 && parts[1].Contains("rad/s") && 
                double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var radPerSec))
            {
                var degPerSec = radPerSec * (180.0 / Math.PI);
                return ConvertWithoutSmallFractions(degPerSec) + " deg/s";
            }

            return originalStringValue;
        }
    }
}
