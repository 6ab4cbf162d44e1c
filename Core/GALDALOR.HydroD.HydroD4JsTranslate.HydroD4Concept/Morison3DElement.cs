/*
 * Translates Morison 3D element script calls into new Morison3DElement objects, passing node
 * numbers, the guide-node flag and the section property through as unchanged text. Alongside the
 * script, the constructor translation reserves a node number for each element. These numbers are
 * tracked per constructor-argument text and recorded by concept name in the workspace for
 * producing the Wadam input file.
 */
using System.Collections.Generic;
using System.Text;
using GALDALOR.HydroD.Analysis.Wadam;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ElementModel;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class Morison3DElement : H4ConceptBase
    {
        public Morison3DElement() : base()
        {
            LineTranslators.Add("setNodeNumber", TranslateMethod_setNodeNumber);
            LineTranslators.Add("specifyLocalCoordinateSystem", TranslateMethod_specifyLocalCoordinateSystem);
            LineTranslators.Add("setGuideNodeNumber", TranslateMethod_setGuideNodeNumber);

            // For now we do not have other properties that needs to be translated.
            // All that needs to be done is to assign the property's name to this line translator
            LineTranslators.Add("morison3DSection", TranslateProperty_morison3DSection);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"{conceptName} = new Morison3DElement({dataInfo.ToString()}, \"{conceptName}\");");

            // -------------------------------------------------------------------------------------
            // From this point onwards, it is code specifically for generating the Wadam inputfile
            // -------------------------------------------------------------------------------------

            HashSet<int> nodeIdSet;
            // Used node numbers are grouped by the constructor argument text. Elements built with
            // the same argument draw from one shared set, while different arguments keep separate
            // sets.
            Translator.Workspace.UsedMorison3DElements.TryGetValue(dataInfo.ToString(), out nodeIdSet);
            if (nodeIdSet == null)
            {
                // Initialize node ID storage
                nodeIdSet = new HashSet<int>();
                Translator.Workspace.UsedMorison3DElements[dataInfo.ToString()] = nodeIdSet;
            }

            // The number comes from WadamCardHelper, given this set and 40000. Adding it to the
            // set right after means the next element with the same argument sees it as taken.
            int nodeKey = WadamCardHelper.GetNextFreeNumber(nodeIdSet, 40000);

            Translator.Workspace.Morison3DElements.Add(conceptName, nodeKey);
            nodeIdSet.Add(nodeKey);

            return sb.ToString();
        }

        public string TranslateMethod_specifyLocalCoordinateSystem(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // The argument text is copied unchanged, so specifyLocalCoordinateSystem(true) gives
            // UseGuideNode = true;.
            sb.AppendLine($"{conceptName}.UseGuideNode = {dataInfo};");

            return sb.ToString();
        }
        public string TranslateProperty_morison3DSection(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"{conceptName}.Morison3DProperty = {dataInfo};");

            return sb.ToString();
        }
        public string TranslateMethod_setNodeNumber(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // Node numbers are copied as written; the number reserved in the constructor
            // translation does not appear in these script lines.
            sb.AppendLine($"{conceptName}.NodeNumber = {dataInfo};");

            return sb.ToString();
        }
        public string TranslateMethod_setGuideNodeNumber(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"{conceptName}.GuideNodeNumber = {dataInfo};");

            return sb.ToString();
        }
    }
}
