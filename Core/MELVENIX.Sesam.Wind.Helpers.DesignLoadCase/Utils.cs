/*
 * Answers yes-or-no questions about a design load case and the model setup: whether a wave-wind
 * combination counts as a static ULS case, whether the Opt15 check applies, and whether the
 * FrspScorr check of the solver input can be skipped. The first method turns any exception into
 * false.
 */
using System;
using System.Linq;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Math;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.Helpers.DesignLoadCase
{
    public static class Utils
    {
        public static bool IsThisAnUlsStaticLoadCase(
            SesamWindExtensionSetUpWaveWindCombination combination,
            WorkspaceType workspaceType)
        {
            // Any exception from the parsing or comparisons below, a null combination included,
            // makes the answer false.
            try
            {
                if (workspaceType == WorkspaceType.PostProcessing)
                {
                    return false;
                }

                // A combination with a direct result input file is never treated as static ULS.
                if (!combination.HasNoDirectResultInputFile())
                {
                    return false;
                }

                // maxBuoyancy holds entries parsed from LoadFactorGravity and minBuoyancy holds
                // those from LoadFactorBuoyancy; both must be non-empty for a true answer.
                var maxBuoyancy = ModelFileAccess.GetListOfEntriesAsDouble(combination.LoadFactorGravity, 1);
                var minBuoyancy = ModelFileAccess.GetListOfEntriesAsDouble(combination.LoadFactorBuoyancy, 1);
                if (maxBuoyancy.Count <= 0)
                {
                    return false;
                }

                if (minBuoyancy.Count <= 0)
                {
                    return false;
                }

                // True as soon as LoadFactorEnvironment differs, as judged by Basics.NotEqual,
                // from the first or last gravity entry or the first or last buoyancy entry;
                // environment 1.0 with gravity entries 1.0 and 1.1 returns true at the
                // last-gravity check. Middle entries are never compared.
                if (Basics.NotEqual(combination.LoadFactorEnvironment, maxBuoyancy.First()))
                {
                    return true;
                }
                if (Basics.NotEqual(combination.LoadFactorEnvironment, maxBuoyancy.Last()))
                {
                    return true;
                }
                if (Basics.NotEqual(combination.LoadFactorEnvironment, minBuoyancy.First()))
                {
                    return true;
                }
                if (Basics.NotEqual(combination.LoadFactorEnvironment, minBuoyancy.Last()))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool NeedToCheckForOpt15(bool isThisAnUlsStaticLoadCase, bool isSuperElementAnalysis, bool shallRunWajac)
        {
            // True only when all three hold: a static ULS case, no superelement analysis, and
            // shallRunWajac set.
            return isThisAnUlsStaticLoadCase && !isSuperElementAnalysis && shallRunWajac;
        }

        public static bool CheckIfTheSestraInpDoesNotHaveToBeCheckedForFrspScorr(
            SesamWindExtensionSetUp? model,
            bool selectedOnly,
            SuperelementFormatType formatType)
        {
            // Without a model or its project settings the answer is false.
            if (model?.ProjectSettings == null)
            {
                return false;
            }

            // Force-controlled analysis with none of the three seismic options set returns true
            // before any combination is read, and so does a model without modal superposition
            // dynamic analysis below.
            if (model.ProjectSettings.ForceControlledAnalysis &&
                (!model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode && 
                 !model.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes && 
                 !model.ProjectSettings.UseSeismicApplicationPerZLevel))
            {
                return true;
            }

            if (!model.ProjectSettings.DoDynamicAnalysisModalSuperposition)
            {
                return true;
            }

            if (model.WaveWindCombination != null)
            {
                foreach (var combination in model.WaveWindCombination)
                {
                    // With selectedOnly, unselected combinations are skipped; otherwise every
                    // combination is inspected.
                    if (selectedOnly && !combination.Selected)
                    {
                        continue;
                    }

                    if (model.ProjectSettings.UseDifferentSeismicTypePerPrescribedNode ||
                        model.ProjectSettings.UseSameSeismicTypeForAllPrescribedNodes ||
                        model.ProjectSettings.UseSeismicApplicationPerZLevel)
                    {
                        // While any seismic option is on, an inspected combination with a seismic
                        // displacement or acceleration file forces false.
                        if (!string.IsNullOrEmpty(combination.SeismicDisplacementInputFile) || 
                            !string.IsNullOrEmpty(combination.SeismicAccelerationInputFile))
                        {
                            return false;
                        }
                    }

                    // Displacement-controlled analysis, a formatType other than
                    // SuperelementFormatType.Bladed and interface loads enabled also force false
                    // when the combination names an interface displacement file.
                    if (model.ProjectSettings.DisplacementControlledAnalysis &&
                        (formatType != SuperelementFormatType.Bladed) &&
                        model.General.ShallAddInterfaceLoads &&
                        !string.IsNullOrEmpty(combination.InterfaceDisplacementFile))
                    {
                        return false;
                    }
                }
            }

            // Reached when no combination triggered false, including when WaveWindCombination is
            // null.
            return true;
        }
    }
}
