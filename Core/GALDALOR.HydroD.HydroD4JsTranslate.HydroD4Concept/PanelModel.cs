/*
 * Translates a panel model into script that creates an element model, a reference to the hydro
 * model, the panel model and its symmetry flags. The constructor records the element model and
 * hydro model for each panel model on Translator.HydroModel. It also marks symmetric panel models
 * in a workspace dictionary that setModelTranslation reads. A symmetric panel model with a
 * horizontal translation gets extra lines that undo its element model, symmetry and translation,
 * leaving the user to set them by hand.
 */
using System.Text;
using String=System.String;
using System;
using System.Text.RegularExpressions;


namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class PanelModel : H4ConceptBase
    {
        public PanelModel()
        {
            LineTranslators.Add("setModelTranslation", TranslateProperty_setModelTranslation);
        }

        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {     
            // Split into the different parts of the PanelModel( ) call
            string[] parameters = GetParameters(dataInfo);
            // The expected order is hydro model, file name, element type, symmetry about XZ and
            // symmetry about YZ. The symmetry texts are copied into the script as given.
            string hydroModelName = parameters[0].Trim();
            string fileName = parameters[1].Trim();
            string elementType = parameters[2].Trim();
            string symmetryXZ = parameters[3].Trim();
            string symmetryYZ = parameters[4].Trim();

            StringBuilder panelModelCreateScripts = new StringBuilder();
           
            // Create the element model concept
            string elementModelName = TranslateToElementModelConstructor(panelModelCreateScripts, conceptName, fileName, elementType, cleanJsFilePath, workspaceFolderPath);

            //Create the references/pointers
            panelModelCreateScripts.AppendLine($"{hydroModelName} = Reference(\"/Workspace/HydroModels/{hydroModelName}\");");
            panelModelCreateScripts.AppendLine($"{conceptName} = new PanelModel({hydroModelName}, \"{conceptName}\");");
            panelModelCreateScripts.AppendLine($"{conceptName}.ElementModel = DeferredReference(\"/Workspace/Models/{elementModelName}\");");
            // Set the symmetry flags
            panelModelCreateScripts.AppendLine($"{conceptName}.SymmetryXZ = {symmetryXZ};");
            panelModelCreateScripts.AppendLine($"{conceptName}.SymmetryYZ = {symmetryYZ};");
            
            // The test ignores letter case, so "True" also marks the model. A model with both
            // flags false gets no entry, which setModelTranslation treats as not symmetric.
            if (symmetryXZ.ToLower().Equals("true") || symmetryYZ.ToLower().Equals("true"))
            {
                Translator.Workspace.PanelModelSymmetryDictionary[conceptName] = true;
            }

            Translator.HydroModel.PanelModelToElementModelDict[conceptName] = elementModelName;
            Translator.HydroModel.PanelModelToHydroModelDict[conceptName] = hydroModelName;
            
            return panelModelCreateScripts.ToString();
        }

        public string TranslateProperty_setModelTranslation(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder createScripts = new StringBuilder();

            // Vector3d is renamed to new Direction3D while the arguments keep their units, so
            // "Vector3d(0 metre, 1 metre, 0 metre)" becomes "new Direction3D(0 metre, 1 metre, 0
            // metre)".
            string mirroredPart = dataInfo.Replace("Vector3d", "new Direction3D");
            createScripts.AppendLine($"{conceptName}.Translation = {mirroredPart};");

            // Check if this panel model must be mirrored or not. If mirrored, the translation must be new, and not simple mirrored
            if (Translator.Workspace.PanelModelSymmetryDictionary.ContainsKey(conceptName) && Translator.Workspace.PanelModelSymmetryDictionary[conceptName])
            {
                // Format: Vector3d(0 metre, -26.607 metre, -155.076 metre)
                Regex regex = new Regex("^Vector3d\\((((-?(0|([1-9]\\d*))(\\.\\d+)?)\\s\\w*)\\,\\s*((-?(0|([1-9]\\d*))(\\.\\d+)?)\\s\\w*)\\,\\s*((-?(0|([1-9]\\d*))(\\.\\d+)?)\\s\\w*))\\)");
                // The match is made on the original dataInfo. Groups 3 and 8 hold the bare x and y
                // numbers without units: for "Vector3d(0 metre, -26.607 metre, -155.076 metre)", x
                // is 0 and y is -26.607. Text the pattern doesn't accept, such as exponent
                // notation, skips the check and keeps the translation line.
                Match match = regex.Match(dataInfo);
                if (match.Success)
                {
                    // By using the group in the regex, we place the string inside the () in the element number x + 1
                    string x = match.Groups[3].Value.Trim();
                    string y = match.Groups[8].Value.Trim();

                    decimal decX = Decimal.Parse(x, System.Globalization.CultureInfo.InvariantCulture);
                    decimal decY = Decimal.Parse(y, System.Globalization.CultureInfo.InvariantCulture);
 
                    // Only horizontal offsets count here; a vertical-only translation such as (0,
                    // 0, -10) keeps its symmetry and translation.
                    if (decX != Decimal.Zero || decY != Decimal.Zero)
                    {
                        AddLimitationInfo("PanelModel->setModelTranslation", $"The workspace contains one or more panel models with symmetry specification in combination with translation in the horizontal plane.{Environment.NewLine}{new String(' ', 72)}In the new version of HydroD, a panel model with both symmetry and translation is first mirrored about the axes in the input{Environment.NewLine}{new String(' ', 72)}coordinate system and then translated. This is different from how it is in the old version where the model is translated before it{Environment.NewLine}{new String(' ', 72)}is mirrored. For a horizontal translation, this results in a different model beetween old and new version. The panel model concept{Environment.NewLine}{new String(' ', 72)}created when importing the js-file will be without symmetry and translation, and with no reference to an element model. The user has{Environment.NewLine}{new String(' ', 72)}to specify the settings for the panel model manually."); 
                        // These lines follow the Translation assignment above, so in the emitted
                        // script they override it, along with the element model and symmetry set
                        // by the constructor.
                        createScripts.AppendLine($"{conceptName}.ElementModel = null;");
                        createScripts.AppendLine($"{conceptName}.SymmetryXZ = false;");
                        createScripts.AppendLine($"{conceptName}.SymmetryYZ = false;");
                        createScripts.AppendLine($"{conceptName}.Translation = null;");
                    }
                }
            }

            return createScripts.ToString();
        }
    }
}
