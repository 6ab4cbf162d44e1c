/*
 * Translates a pressure area element. The constructor creates the element under the object named
 * by its argument and gives it an element number unique among elements with that same argument,
 * tracked in Translator.Workspace. Node numbers pass through unchanged. The diameter comes from
 * the matching PressureAreaSection when that section has been translated, and beam elements only
 * raise a not-supported note.
 */
using System.Text;
using String=System.String;
using System;
using System.Collections.Generic;
using GALDALOR.HydroD.Analysis.Wadam;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class PressureAreaElement : H4ConceptBase
    {
        public PressureAreaElement()
        {          
            LineTranslators.Add("setElementType", TranslateMethod_setElementType);
            LineTranslators.Add("pressureAreaSection", TranslateProperty_pressureAreaSection);
            LineTranslators.Add("setNodeNumber", TranslateMethod_setNodeNumber);
            LineTranslators.Add("setGuideNodeNumber", TranslateMethod_setGuideNodeNumber);
        }

        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{conceptName} = new PressureAreaElement({dataInfo}, \"{conceptName}\");");

            // There is one set of used numbers for each parent text. The set is created on first
            // use and shared by later elements with the same parent, so numbers can repeat across
            // different parents.
            HashSet<int> usedElementNumberSet;
            Translator.Workspace.UsedPressureAreaElements.TryGetValue(dataInfo, out usedElementNumberSet);

            if (usedElementNumberSet == null)
            {
                usedElementNumberSet = new HashSet<int>();
                Translator.Workspace.UsedPressureAreaElements[dataInfo] = usedElementNumberSet;
            }

            // The chosen number is added to the set at the end, so the next call for this parent
            // sees it as taken.
            int elementNumber = WadamCardHelper.GetNextFreeNumber(usedElementNumberSet, 60000);

            Translator.Workspace.PressureAreaElements.Add(conceptName, elementNumber);

            usedElementNumberSet.Add(elementNumber);

            return sb.ToString();           
        }

        public string TranslateMethod_setElementType(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only the exact text PressureAreaBeam raises the note, and no element type emits any
            // script.
            if (dataInfo.Equals("PressureAreaBeam"))
            {
                AddNotSupportedInfo("PressureAreaElement->setElementType(PressureAreaBeam)", "Pressure area element defined by beam is not supported");
            }
            return string.Empty;
        }

        public string TranslateProperty_pressureAreaSection(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            
            // The diameter is recorded by PressureAreaSection's constructor. If that section
            // wasn't translated first, or the name differs, no Diameter line is emitted.
            if (Translator.HydroModel.PressureAreaToDiameterDict.TryGetValue(dataInfo, out string diameter))
            {
                sb.AppendLine($"{conceptName}.Diameter = {diameter};");                
            }
                    
            return sb.ToString();
        }

        public string TranslateMethod_setNodeNumber(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.NodeNumber = {dataInfo};");
            return sb.ToString();
        }

        public string TranslateMethod_setGuideNodeNumber(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.GuideNodeNumber = {dataInfo};");
            return sb.ToString();
        }
    }
}
