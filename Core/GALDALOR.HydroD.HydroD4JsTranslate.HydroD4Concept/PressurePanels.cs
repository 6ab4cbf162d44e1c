/*
 * Translates pressure panel definitions into script lines that add PressurePanel items to a panel
 * model under a HydroModel. TranslateConstructor works out which panel model and HydroModel the
 * panels belong to and keeps both in fields. Each addPanelPressure call then uses those fields to
 * emit a Reference line followed by X, Y and Z assignments. Per-HydroModel state lives in
 * Translator.Workspace: a running panel index and the list of coordinates already emitted. Several
 * PressurePanels concepts for one HydroModel therefore append to the same list and skip repeated
 * points. Panels given by element number only produce a not-supported note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GALDALOR.HydroD.Analysis;
using GALDALOR.HydroD.HydroModeling;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class PressurePanels : H4ConceptBase
    {
        /// <summary>
        /// Set by TranslateConstructor and read by every later addPanelPressure call for this
        /// concept, so the constructor must be translated first.
        /// </summary>
        private string panelModelConceptName;
        private string hydroModelName;
        /// <summary>
        /// Results of the two checks in TranslateConstructor; only one branch there runs, and the
        /// SectionHullMesh case wins when both are true.
        /// </summary>
        private bool arePressurePanelsAssociatedWithSectionHullMeshConcept;
        private bool arePressurePanelsAssociatedWithSectionMeshConcept;

        /// <summary>
        /// Both limitation texts are registered only in the SectionMesh branch of
        /// TranslateConstructor.
        /// </summary>
        private const string LimitationMessageForPressurePanelsSectionMesh = "When PressurePanels are created for the SectionHullMesh under a HydroModel and PressurePanels are also created for the SectionMesh under a WasimSetupActivity,\r\n" +
                                                                            "                                                                        which refers to the same HydroModel, all the pressure panels will be merged in the translation.\r\n" +
                                                                            "                                                                        The number of pressure panel points in each of the Wasim and Wadam analyses may then be larger in the new version. The user has to manually clean up and remove points that are not needed. ";

        private const string LimitationMessageForPressurePanelsSectionHullMesh = "When PressurePanels are given for more than one WasimSetupActivitiy and the activities are referring to the same HydroModel, the pressure panels for all the activities will be merged in the translation.\r\n" +
                                                                                "                                                                        The number of pressure panel points in each of the Wasim analyses may then be larger in the new version. The user has to manually clean up and remove points that are not needed.\r\n" +
                                                                                "                                                                        Note also that pressure panel points defined for water surface panels in the old version will be mapped to the nearest hull panel rather than a panel in the free surface mesh.";

        public PressurePanels() : base()
        {
            // Each key is the method name as called in the source script; the delegate returns the
            // replacement script text.
            LineTranslators.Add(
                "addPanelElementPressure",
                TranslateMethod_addPanelElementPressure
            );

            LineTranslators.Add(
                "addPanelPressure",
                TranslateMethod_addPanelPressure
            );
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath,
            string workspaceFolderPath)
        {
            // The three cases pick the panel model and HydroModel. A SectionHullMesh name is
            // mapped through ElementModelToPanelModel, and a SectionMesh name through
            // SectionMeshToPanelModel. Otherwise dataInfo is itself the panel model name. A failed
            // TryGetValue leaves the field null.
            arePressurePanelsAssociatedWithSectionHullMeshConcept = IsSectionHullMeshConceptCreated(dataInfo);
            arePressurePanelsAssociatedWithSectionMeshConcept = IsSectionMeshConceptCreated(dataInfo);
            if (arePressurePanelsAssociatedWithSectionHullMeshConcept)
            {
                Translator.Workspace.ElementModelToPanelModel.TryGetValue(dataInfo, out panelModelConceptName);
                Translator.HydroModel.SectionHullMeshToHydroModel.TryGetValue(dataInfo, out hydroModelName);
            }
            else if (arePressurePanelsAssociatedWithSectionMeshConcept)
            {
                AddLimitationInfo("SectionHullMesh->PressurePanels", LimitationMessageForPressurePanelsSectionHullMesh);
                AddLimitationInfo("SectionMesh->PressurePanels", LimitationMessageForPressurePanelsSectionMesh);
                Translator.Workspace.SectionMeshToPanelModel.TryGetValue(dataInfo, out panelModelConceptName);
                Translator.HydroModel.SectionHullMeshToHydroModel.TryGetValue(dataInfo, out hydroModelName);
            }
            else
            {
                panelModelConceptName = dataInfo;
                Translator.HydroModel.PanelModelToHydroModelDict.TryGetValue(panelModelConceptName, out hydroModelName);
            }

            // TryAdd leaves an existing counter untouched, so a second PressurePanels concept for
            // the same HydroModel continues numbering where the first stopped instead of
            // restarting at 0.
            Translator.Workspace.HydroModelPressurePanelIndex.TryAdd(hydroModelName, 0);

            return string.Empty;
        }

        /// <summary>
        /// Emits no script, so panels given by element number are left out of the output and only
        /// the note remains.
        /// </summary>
        private string TranslateMethod_addPanelElementPressure(string conceptName, string dataInfo,
            string cleanJsFilePath, string workspaceFolderPath)
        {
            AddNotSupportedInfo("PanelPressures.AddPanelElementPressure()",
                "Specifying pressure panels by element number is not supported. Specify pressure panels by coordinates instead.");
            return string.Empty;
        }

        private string TranslateMethod_addPanelPressure(string conceptName, string dataInfo, string cleanJsFilePath,
            string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();
            // Text before the first '(' lands at index 0 and the coordinates at 1 to 3. For
            // example, "P(1 m, 2 m, 3 m)" splits into "P", "1 m", " 2 m", " 3 m" and a trailing
            // empty string, and Trim removes the leading spaces.
            var parameters = dataInfo.Split(new char[] {',', '(', ')'});
            var x = parameters[1].Trim();
            var y = parameters[2].Trim();
            var z = parameters[3].Trim();
            
            // Points are compared as trimmed text, so "1 m" and "1.0 m" count as different points.
            // An exact repeat for this HydroModel emits nothing and does not advance the index.
            if (PanelExistsInPressurePanelList(x, y, z))
            {
                return string.Empty;
            }
            
            // Each returned block first binds the panel model name through its Reference path
            // under the HydroModel, then adds one PressurePanel at the current index.
            sb.AppendLine($"{panelModelConceptName} = Reference(\"/Workspace/HydroModels/{hydroModelName}/{panelModelConceptName}\");");
            sb.AppendLine($"{panelModelConceptName}.PressurePanels.Add(new PressurePanel());");
            // The index is read before the increment below, so the first panel for a HydroModel
            // gets index 0 and the next one gets 1.
            int pressurePanelIndex = Translator.Workspace.HydroModelPressurePanelIndex[hydroModelName];
            sb.AppendLine($"{panelModelConceptName}.PressurePanels[{pressurePanelIndex}].X = {x};");
            sb.AppendLine($"{panelModelConceptName}.PressurePanels[{pressurePanelIndex}].Y = {y};");
            sb.AppendLine($"{panelModelConceptName}.PressurePanels[{pressurePanelIndex}].Z = {z};");
            if (Translator.Workspace.HydroModelPressurePanelIndex.ContainsKey(hydroModelName))
            {
                Translator.Workspace.HydroModelPressurePanelIndex[hydroModelName] ++; 
            }
            
            // The coordinate list is created on first use per HydroModel and kept in Workspace,
            // where later PressurePanels concepts for that HydroModel check against it.
            if (!Translator.Workspace.HydroModelToPressurePanelList.TryGetValue(hydroModelName, out var pressurePanelList))
            {
                pressurePanelList = new List<(string X, string Y, string Z)>();
                Translator.Workspace.HydroModelToPressurePanelList[hydroModelName] = pressurePanelList;
            }
            pressurePanelList.Add((x, y, z));

            return sb.ToString();
        }

        private bool PanelExistsInPressurePanelList(string x, string y, string z)
        {
            if (Translator.Workspace.HydroModelToPressurePanelList.TryGetValue(hydroModelName, out var pressurePanelList))
            {
                // FirstOrDefault over value tuples returns (null, null, null) when nothing
                // matches, so any non-null component means a match was found.
                var existingPanel = pressurePanelList.FirstOrDefault(point => point.X == x && point.Y == y && point.Z == z);
                if (existingPanel.X != null || existingPanel.Y != null || existingPanel.Z != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for the name among the dictionary's values, not its keys, scanning the entries one
        /// by one.
        /// </summary>
        public static bool IsSectionHullMeshConceptCreated(string sectionHullMeshName)
        {
            return Translator.Workspace.SectionModelToElementModelDictionary.Any(kvp => kvp.Value == sectionHullMeshName);
        }
        
        /// <summary>
        /// Matches the name against the dictionary's keys with a linear scan.
        /// </summary>
        public static bool IsSectionMeshConceptCreated(string sectionMeshName)
        {
            return Translator.Workspace.SectionMeshToPanelModel.Any(kvp => kvp.Key == sectionMeshName);
        }
    }
}
