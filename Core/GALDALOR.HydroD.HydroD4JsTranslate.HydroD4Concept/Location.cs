/*
 * Translates Location script objects into Location concepts under the workspace Environment,
 * converting physical values with UnitTranslator. Constructing a location registers its name and
 * clears the RegularWaveSet limitation. It also appends any stored wave set translations, with
 * their placeholder filled by this location's name. The water density translator additionally
 * parses the units from the density text to set the workspace's input unit information and to flag
 * unsupported unit pairs. The other property translators and setDepth each emit one converted
 * assignment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ElementModel;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class Location : H4ConceptBase
    {
        public Location() : base()
        {
            LineTranslators.Add("gravity", TranslateProperty_gravity);
            LineTranslators.Add("air().density", TranslateProperty_air_density);
            LineTranslators.Add("air().kinematicViscosity", TranslateProperty_air_kinematicViscosity);
            LineTranslators.Add("water().density", TranslateProperty_water_density);
            LineTranslators.Add("water().kinematicViscosity", TranslateProperty_water_kinematicViscosity);
            LineTranslators.Add("setDepth", TranslateMethod_setDepth);
        }
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The list is checked before this location is added, so the count is 1 exactly while a
            // second location is being translated. For example, with locations A then B, B sees
            // count 1 and records the limitation, while a third location sees 2 and adds nothing.
            if (Translator.Workspace.LocationNameList.Count == 1)
            {
                AddLimitationInfo("Location",
                    "Number of locations specified is more than 1. " +
                    "Assignment to locations must be done manually for each loading condition.");
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Environment = Reference(\"/Workspace/Environment\");");

            string translatedString = $"{conceptName} = new Location(Environment, \"{conceptName}\");";
            sb.AppendLine(translatedString);

            // This is the list that LoadingCondition's constructor translation counts to decide
            // whether to assign a location automatically.
            Translator.Workspace.LocationNameList.Add(conceptName);
            RemoveRegularWaveSetLimitation();
            // Runs after the Location line so the appended wave set text, whose placeholder
            // becomes this location's name, follows the object's creation.
            AppendRegularWaveSetTranslatedConcepts(sb, conceptName);

            return sb.ToString();
        }

        public string TranslateProperty_gravity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            // Like the other property translators here, this emits one assignment with the value
            // converted by UnitTranslator and records no unit state.
            string translatedString = conceptName + ".Gravity = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(translatedString);

            return sb.ToString();
        }

        public string TranslateProperty_air_density(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            string translatedString = conceptName + ".AirDensity = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(translatedString);

            return sb.ToString();
        }

        public string TranslateProperty_air_kinematicViscosity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            string translatedString = conceptName + ".AirKinematicViscosity = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(translatedString);

            return sb.ToString();
        }

        public string TranslateProperty_water_density(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            string translatedString = conceptName + ".WaterDensity = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(translatedString);

            // Group 1 is the optional decimal part, group 2 the mass unit and group 3 the length
            // unit before ^3. For example, "1025 Kg/m^3" gives Kg and m, and "1.025 tonne/m^3"
            // gives tonne and m.
            string RegularExpressionOfSI = @"^\d+(\.\d+)*[[e]?[\+|-]?\d*]? ([A-Za-z]*)\/([A-Za-z]*)\^3$";
            var regexMassAndLengthOfSI = new Regex(RegularExpressionOfSI);
            Match matchMassAndLengthOfSI = regexMassAndLengthOfSI.Match(dataInfo);
            if (matchMassAndLengthOfSI.Success)
            {
                var massUnit = matchMassAndLengthOfSI.Groups[2].Value; // Kg, tonne, g
                var lengthUnit = matchMassAndLengthOfSI.Groups[3].Value; // m, cm, mm
                // Unit names are compared case-sensitively. So "1025 kg/m^3" matches the pattern
                // but not this list, and it marks the input unit as unsupported; the density line
                // is still emitted.
                if (!((lengthUnit.Equals("m") && massUnit.Equals("Kg")) ||
                      (lengthUnit.Equals("m") && massUnit.Equals("tonne")) ||
                      (lengthUnit.Equals("mm") && massUnit.Equals("tonne")) ||
                      (lengthUnit.Equals("ft") && massUnit.Equals("slug")) ||
                      (lengthUnit.Equals("ft") && massUnit.Equals("lb")) ||
                      (lengthUnit.Equals("ft") && massUnit.Equals("kips")) ||
                      (lengthUnit.Equals("in") && massUnit.Equals("lb")) ||
                      (lengthUnit.Equals("in") && massUnit.Equals("kips"))))
                {
                    // This method only ever sets the flag to false, never back to true, so one
                    // unsupported density keeps it false.
                    Translator.Workspace.IsInputUnitSupported = false;
                }

                var massUnitTranslated = UnitTranslator.Translate(massUnit);
                var lengthUnitTranslated = UnitTranslator.Translate(lengthUnit);

                // Each of the three workspace values is filled only while it is still empty. The
                // first matching density therefore decides them, and later densities with other
                // units leave them unchanged.
                if (string.IsNullOrEmpty(Translator.Workspace.InputUnitInformation))
                {
                    Translator.Workspace.InputUnitInformation = "Mass: " + massUnit + "   Length: " + lengthUnit;
                }

                if (string.IsNullOrEmpty(Translator.Workspace.MassUnit))
                {
                    Translator.Workspace.MassUnit = massUnitTranslated;
                }

                if (string.IsNullOrEmpty(Translator.Workspace.LengthUnit))
                {
                    Translator.Workspace.LengthUnit = lengthUnitTranslated;
                }
            }
            else
            {
                // Text that does not fit the shape number, space, mass/length^3 (for example a
                // density written without units) is treated as unsupported.
                Translator.Workspace.IsInputUnitSupported = false;
            }

            return sb.ToString();
        }

        public string TranslateProperty_water_kinematicViscosity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            string translatedString = conceptName + ".WaterKinematicViscosity = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(translatedString);

            return sb.ToString();
        }

        public string TranslateMethod_setDepth(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            string translatedString = conceptName + ".WaterDepth = " + UnitTranslator.Translate(dataInfo) + ";";
            sb.AppendLine(translatedString);

            return sb.ToString();
        }

        private void RemoveRegularWaveSetLimitation()
        {
            Translator.Workspace.FeaturesWithLimitation.Remove("RegularWaveSet");
        }

        private void AppendRegularWaveSetTranslatedConcepts(StringBuilder sb, string conceptName)
        {
            // Every stored wave set translation is appended. This method does not clear them, so
            // each further location appends the full set again.
            foreach (var pair in Translator.Workspace.RegularWaveSetTranslatedConcept)
            {
                sb.Append($"{pair.Value}");
            }

            // Replace acts on the whole builder, so a {PLACEHOLDER} anywhere in this constructor's
            // output, not only in the appended text, becomes the location name.
            sb.Replace("{PLACEHOLDER}", conceptName);
        }
    }
}
