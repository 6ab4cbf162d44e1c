/*
 * Translates the lines of a Morison section concept. The constructor emits a Morison2DProperty
 * container and concept, and the four coefficient setters are registered through
 * AddPropertyTranslation with the target names Cdy, Cdz, Cay and Caz. Every other handler returns
 * an empty string. Section name, number, dry flag and sub-element count are kept only as state on
 * Translator.HydroModel, and the diameter and mass lines leave just a limitation note.
 */
using System;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class MorisonSection : H4ConceptBase
    {
        public MorisonSection()
        {
            LineTranslators.Add("drySection", TranslateMethod_drySection);
            LineTranslators.Add("setSectionName", TranslateMethod_setSectionName);
            LineTranslators.Add("setSectionNo", TranslateMethod_setSectionNo);
            LineTranslators.Add("retainedDiameter", TranslateMethod_retainedDiameter);
            LineTranslators.Add("setDiameter", TranslateMethod_setDiameter);
            LineTranslators.Add("partOfDualModel", TranslateMethod_partOfDualModel);
            LineTranslators.Add("retainedMass", TranslateMethod_retainedMass);
            LineTranslators.Add("setNoSubElements", TranslateMethod_setNoSubElements);

            AddPropertyTranslation("setDragCoefficientY", "Cdy");
            AddPropertyTranslation("setDragCoefficientZ", "Cdz");
            AddPropertyTranslation("setAddedMassCoefficientY", "Cay");
            AddPropertyTranslation("setAddedMassCoefficientZ", "Caz");
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The note is recorded on every constructor call, whether or not a setSectionName line
            // follows for this section.
            AddLimitationInfo("MorisonSection->setSectionName()", "If no section names are set, then names will be generated");

            return Translator.TranslationBuilder.GetContainerAndConceptTranslation("Morison2DProperty", conceptName);
        }

        string TranslateMethod_drySection(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The entry is keyed by concept name, and a repeated line overwrites it.
            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
            // FormatException on other text such as "1".
            Translator.HydroModel.SectionNameToDrySection[conceptName] = System.Convert.ToBoolean(dataInfo);

            return string.Empty;
        }

        string TranslateMethod_setSectionName(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The map runs from section name to concept, with double quotes stripped: a line with
            // "\"Leg\"" stores the key Leg. A second concept with the same section name replaces
            // the first.
            Translator.HydroModel.SectionNameToMorisonSectionDict[dataInfo.Replace("\"", string.Empty)] = conceptName;

            return string.Empty;
        }

        string TranslateMethod_setSectionNo(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The number is kept as raw text and not parsed, so "1" and " 1" are different keys.
            Translator.HydroModel.SectionNumberToMorisonSectionDict[dataInfo] = conceptName;

            return string.Empty;
        }

        string TranslateMethod_retainedDiameter(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("MorisonSection->retainedDiameter()", "Morison section diameter is taken from the T*.FEM file");

            return string.Empty;
        }

        string TranslateMethod_setDiameter(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("MorisonSection->setDiameter()", "Morison section diameter will be taken from the T*.FEM file");

            return string.Empty;
        }

        /// <summary>
        /// The line is accepted and dropped: it produces no script, no state and no limitation
        /// note.
        /// </summary>
        string TranslateMethod_partOfDualModel(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return string.Empty;
        }

        string TranslateMethod_setNoSubElements(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Convert.ToInt32 throws FormatException on non-integer text such as "2.5". The last
            // value for a concept wins.
            Translator.HydroModel.Morison2DPropertiesToNumberOfSubElements[conceptName] = System.Convert.ToInt32(dataInfo);

            return string.Empty;
        }

        string TranslateMethod_retainedMass(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("MorisonSection->retainedMass()", "The section mass data is taken from the T*.FEM file");

            return string.Empty;
        }
    }
}
