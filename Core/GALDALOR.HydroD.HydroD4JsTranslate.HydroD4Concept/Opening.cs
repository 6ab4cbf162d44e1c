/*
 * Translates an opening without emitting anything until setKidTag. The constructor stores a script
 * template for each opening in Translator.Workspace, with {0} standing for the object name.
 * connectToCompartment collects compartment load case numbers, weatherTight appends the opening
 * type to the template, and setKidTag formats the template into the final script. Changes arriving
 * after setKidTag therefore don't reach its output.
 */
using System.Text;
using String=System.String;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class Opening : H4ConceptBase
    {
        public Opening()
        {
            LineTranslators.Add("connectToCompartment", TranslateMethod_connectToCompartment);
            LineTranslators.Add("weatherTight", TranslateProperty_weatherTight);
            LineTranslators.Add("setKidTag", TranslateMethod_setKidTag);
        }

        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {  
            string[] parameters = GetParameters(dataInfo);
            string loadingConditionName = parameters[0].Trim();

            string hydroModelName = Translator.Workspace.LoadingConditionToHydroModelDictionary[loadingConditionName];

            // Check if there are more than one loading condition in this model. If so, create a known limitaiton
            int loadingConditionCounter = 0;
            // The count includes the opening's own loading condition, so a value above 1 means the
            // hydro model has at least one other loading condition.
            foreach (KeyValuePair<string, string> pair in Translator.Workspace.LoadingConditionToHydroModelDictionary)
            {
                if(pair.Value == hydroModelName)
                {
                    ++loadingConditionCounter;
                }
            }

            if(loadingConditionCounter > 1)
            {
                // Each newline in the note is followed by 72 spaces of indentation.
                // AddLimitationInfo is called for every opening in such a model.
                AddLimitationInfo("Openings", $"The workspace contains hydro models with more than one loading condition, and where at least one loading condition has{Environment.NewLine}{new String(' ', 72)}openings specified. In the new version of HydroD, openings are defined directly under the hydro model. This means all openings{Environment.NewLine}{new String(' ', 72)}will be used for all the loading conditions in the hydro model.");
            }
            Translator.HydroModel.OpeningToHydroModelDictionary.Add(conceptName, hydroModelName);

            // Parse the point data
            string pointParameters = Regex.Match(dataInfo, "Point\\((.*)\\)").Groups[1].Value;

            // Save the create scripts in the ws, so we can append more parameters later
            StringBuilder sbWs = new StringBuilder();
            // The template is later passed through string.Format, so any text added to it must
            // double literal braces; that is why the interpolated {{0}} on the position line
            // becomes {0}. The Point(...) match is greedy: for "LC1, Point(1 m, 2 m, 3 m)" the
            // position receives "1 m, 2 m, 3 m".
            sbWs.AppendLine($"Openings1 = Reference(\"/Workspace/HydroModels/{hydroModelName}/{HydroModel.GetOpeningsName(hydroModelName)}\");");
            sbWs.AppendLine("{0} = new SingleOpening(Openings1, \"{0}\");");
            sbWs.Append($"{{0}}.Position = new Position3D({pointParameters});");
            Translator.Workspace.OpeningToItsCreateScriptsDictionary.Add(conceptName, sbWs.ToString());

            return String.Empty;
        }

        public string TranslateMethod_connectToCompartment(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Two lookups lead from compartment content name to compartment name, then to load
            // case number. Connecting the same compartment twice adds its number twice, which
            // gives two opening copies.
            string compartmentName = Translator.HydroModel.CompartmentContentNameToCompartmentNameDictionary[dataInfo];
            string loadCaseNumber = Translator.HydroModel.CompartmentNameToLoadCaseNumberDictionary[compartmentName];

            if (!Translator.Workspace.OpeningToConnectedCompartmentLoadCaseNumberListDictionary.ContainsKey(conceptName))
            {
                Translator.Workspace.OpeningToConnectedCompartmentLoadCaseNumberListDictionary.Add(conceptName, new List<string>());
            }
            Translator.Workspace.OpeningToConnectedCompartmentLoadCaseNumberListDictionary[conceptName].Add(loadCaseNumber);
         
            return string.Empty;
        }

        public string TranslateProperty_weatherTight(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Since the weather tight must be set after the connect to compartment command, we need to move the create scripts
            // we have built in the workspace so far, at the end of the build, in the TranslationBuilderHydroMasses, and continue
            // to append the concept specific translation in there.
            StringBuilder sb = new StringBuilder();

            // The method reads the template stored by the constructor and stores it back extended,
            // so it still holds the {0} placeholder.
            string scriptsSofar = Translator.Workspace.OpeningToItsCreateScriptsDictionary[conceptName];
            sb.AppendLine(scriptsSofar);

            // Only the exact lowercase text "true" gives Weathertight. "True" or any other value
            // gives Unprotected.
            if (dataInfo.Equals("true"))
            {
                sb.Append($"{{0}}.OpeningType = OpeningType.Weathertight;");
            }
            else
            {
                sb.Append($"{{0}}.OpeningType = OpeningType.Unprotected;");
            }

            // Save the total translation in the dictionary again
            Translator.Workspace.OpeningToItsCreateScriptsDictionary[conceptName] = sb.ToString();

            return string.Empty;
        }

        public string TranslateMethod_setKidTag(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        { 
            StringBuilder sb = new StringBuilder();         
            string scriptsSofar = Translator.Workspace.OpeningToItsCreateScriptsDictionary[conceptName];
            // Without connected compartments, one object named after the concept is produced.
            if (!Translator.Workspace.OpeningToConnectedCompartmentLoadCaseNumberListDictionary.ContainsKey(conceptName))
            {
                sb.AppendLine(string.Format(scriptsSofar, conceptName));
            }
            else
            {
                // A num ber of compartments are connected to the same opening. 
                List<string> loadCaseNumberList = Translator.Workspace.OpeningToConnectedCompartmentLoadCaseNumberListDictionary[conceptName];
                // Each connected compartment yields its own copy of the template, named with a
                // 1-based suffix. For load case numbers 3 and 5, the output holds Opening1_1 with
                // ConnectedCompartmentNumber = 3 and Opening1_2 with 5, each headed by a // name
                // line.
                int counter = 0;
                foreach (string loadCaseNumberString in loadCaseNumberList)
                {
                    ++counter;
                    StringBuilder create = new StringBuilder();
                    string newName = conceptName + "_" + counter.ToString();
                    create.AppendLine($"// {newName}");
                    create.AppendLine(scriptsSofar);
                    create.AppendLine("{0}.ConnectedCompartmentNumber = "+ loadCaseNumberString + ";");

                    sb.Append(string.Format(create.ToString(), newName));
                }

            }

            return sb.ToString();
        }
    }
}
