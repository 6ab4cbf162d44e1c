/*
 * Records the second constructor parameter, trimmed, as the diameter of the section keyed by
 * concept name, and emits no script; PressureAreaElement reads it when an element names this
 * section.
 */
using String=System.String;
using System;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class PressureAreaSection : H4ConceptBase
    {
        public PressureAreaSection()
        {
        }

        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            string[] parameters = GetParameters(dataInfo);
                       
            Translator.HydroModel.PressureAreaToDiameterDict[conceptName] = parameters[1].Trim();
            
            return string.Empty;
        }
    }
}
