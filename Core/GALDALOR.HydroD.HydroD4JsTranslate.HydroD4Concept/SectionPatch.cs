/*
 * Turns a section-patch concept into generated script lines. The constructor translation creates
 * the patch and appends a matching type entry and mesh entry to the current section model. The
 * registered setPatchType translator later sets the type on that same entry. Both share workspace
 * state, a per-section-model patch counter and a patch-name-to-index map, so a patch's constructor
 * line must be translated before any setPatchType line for it.
 */
using System;
using System.Text;
using GALDALOR.HydroD.HydroModeling;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class SectionPatch : H4ConceptBase
    {
        /// <summary>
        /// Names accepted by setPatchType. Conversion keeps only the numeric value and casts it to
        /// PatchType, so these numbers must match PatchType's values. None and TotallySubmerged are
        /// both 0, so they give the same result.
        /// </summary>
        private enum OldPatchTypes
        {
            None = 0,
            PartiallyWetPortSide = 1,
            PartiallyWetStarboardSide = -1,
            PartiallyWetPortSideNotContributingToWaterlines = 10,
            PartiallyWetStarboardSideNotContributingToWaterlines = -10,
            TotallyDry = 2,
            TotallySubmerged = 0
        }
        public SectionPatch() : base()
        {
            LineTranslators.Add("setPatchType", TranslateProperty_setPatchType);
        }

        /// <summary>
        /// The counter's current value becomes this patch's index. With 2 patches already added,
        /// both the PatchTypes and PatchMeshes lines use [2], the counter then becomes 3, and the
        /// map stores 2 under conceptName.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var returnValue = new StringBuilder();
            var line = string.Format("{0} = new SectionModelPatch(PatchesFolder1, \"{0}\");", conceptName);
            returnValue.AppendLine(line);

            var sectionModelPath = Translator.Workspace.SectionModelName;
            var numberOfCurrentPatchForThisSectionModel = Translator.Workspace.NumberOfSectionPatchesAddedToSectionModelDict[sectionModelPath];

            returnValue.AppendLine($"{sectionModelPath}.PatchTypes.Add(new PatchTypeInfo());");
            returnValue.AppendLine($"{sectionModelPath}.PatchTypes[{numberOfCurrentPatchForThisSectionModel}].PatchReference = {conceptName};");

            returnValue.AppendLine($"{sectionModelPath}.PatchMeshes.Add(new PatchMeshInfo());");
            returnValue.AppendLine($"{sectionModelPath}.PatchMeshes[{numberOfCurrentPatchForThisSectionModel}].PatchReference = {conceptName};");

            Translator.Workspace.NumberOfSectionPatchesAddedToSectionModelDict[sectionModelPath]++;
            Translator.Workspace.SectionPatchNumberToPatchName[conceptName] = numberOfCurrentPatchForThisSectionModel;
            return returnValue.ToString();
        }

        private string TranslateProperty_setPatchType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only the first argument is read, and it is trimmed before conversion.
            var parms = GetParameters(dataInfo);
            var patchType = parms[0].Trim();
            var sectionModelPath = Translator.Workspace.SectionModelName;
            // The constructor stored this patch's slot by name, so setPatchType targets the named
            // patch even when other patches were constructed after it.
            var numberOfCurrentPatchForThisSectionModel = Translator.Workspace.SectionPatchNumberToPatchName[conceptName];
            var script = new StringBuilder();
            script.AppendLine($"{sectionModelPath}.PatchTypes[{numberOfCurrentPatchForThisSectionModel}].PatchType = PatchType.{ConvertPatchType(patchType)};");
            return script.ToString();
        }

        /// <summary>
        /// Enum.TryParse also accepts numeric text, so "-1" maps like PartiallyWetStarboardSide. An
        /// unparsable name returns an empty string. A value with no PatchType member would print as
        /// its digits.
        /// </summary>
        private static string ConvertPatchType(string oldPatchType)
        {
            if (Enum.TryParse(oldPatchType, out OldPatchTypes k))
            {
                return ((PatchType)k).ToString();
            }
            return string.Empty;
        }
    }
}
