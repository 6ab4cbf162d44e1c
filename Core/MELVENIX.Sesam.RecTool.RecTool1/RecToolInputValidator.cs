/*
 * Checks a RecToolInput before use in two ways. ValidateStaticCorrection throws on static
 * correction setups that cannot be run, and returns early when neither static source is both
 * enabled and given a path. Validate never throws for its settings: it logs a warning and
 * overwrites each unsupported value with the supported one, changing the caller's input and
 * workflow objects in place. The RecTool1 constructor calls Validate before it stores the input.
 */
using Microsoft.Extensions.Logging;
using System;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    /// <summary>
    /// Validator for RecToolInput instances.
    /// </summary>
    public static class RecToolInputValidator
    {
        /// <summary>
        /// Validate the static correction combinations that the current reader can represent.
        /// </summary>
        public static void ValidateStaticCorrection(
            RecToolInput input,
            RecToolInputFiles files,
            RecToolWorkflowInput? workflowInput = null)
        {
            // A static source counts only when its flag is set and its path is non-empty; a flag
            // without a path, or a path without a flag, is ignored.
            bool needStaticNodal = input.IncludeNodalStaticCorrectionResponse
                                   && !String.IsNullOrEmpty(files.SimaStaticForcePath);
            bool needStaticMorison = input.IncludeMorisonStaticCorrectionResponse
                                     && !String.IsNullOrEmpty(files.MorisonStaticLoadPath);
            // With no explicit static correction requested, none of the checks below apply.
            if (!needStaticNodal && !needStaticMorison)
                return;
            // The conflict checks run before the source checks, so the first condition that
            // matches decides which exception is thrown.
            if (input.ApplyMeanNodalForcesStaticCorrection)
                throw new ArgumentException(
                    "Explicit static correction cannot be combined with automated mean-force correction.");
            if (!String.IsNullOrEmpty(files.BladedRunPath))
                throw new NotSupportedException("Explicit static correction is not supported for Bladed.");
            // Comparing with true lets a null workflowInput count as not time stepping.
            if (workflowInput?.InitializeForTimeStepping == true)
                throw new NotSupportedException(
                    "Explicit static correction is supported only for time-series reconstruction.");
            if (needStaticNodal)
            {
                // For example, a nodal static correction with IncludeNodalResponse false throws
                // here even if SimaForcePath is set.
                if (!input.IncludeNodalResponse || String.IsNullOrEmpty(files.SimaForcePath))
                    throw new ArgumentException(
                        "Static nodal correction requires an enabled total nodal force source.");
            }
            if (needStaticMorison)
            {
                if (!input.IncludeMorisonResponse || String.IsNullOrEmpty(files.MorisonLoadPath))
                    throw new ArgumentException(
                        "Static Morison correction requires an enabled total Morison load source.");
            }
        }

        /// <summary>
        /// Validate the RecToolInput instance.
        /// </summary>
        public static void Validate(RecToolInput input, RecToolWorkflowInput? workflowInput, ILogger logger)
        {
            // Each reset below writes to the passed instance, so a second call finds nothing left
            // to warn about.
            if (input.InterpolationOrderFrequency != 1)
            {
                logger.LogWarning($"Interpolation of polynomial order {input.InterpolationOrderFrequency} was requested. " +
                    $"However, only linear interpolation is supported. Setting polynomial order to 1.");
                input.InterpolationOrderFrequency = 1;
            }
            if (input.PolarInterpolation)
            {
                logger.LogWarning($"Polar interpolation was requested, but it is not supported. " +
                    $"Ignoring the request and proceeding without interpolation in real/imaginary coordinates.");
                input.PolarInterpolation = false;
            }
            // Only positive lengths are reset; zero or negative values pass unchanged.
            if (input.PatchZoneLength > 0)
            {
                logger.LogWarning($"A non-zero patch zone length was requested, but it is no longer supported. " +
                    $"Ignoring the request and proceeding with patch zone length set to 0.");
                input.PatchZoneLength = 0;
            }
            if (!input.IncludeAllNodesWithFixationsInReactionForceSums)
            {
                logger.LogWarning($"The option _not_ to include all nodes with fixations in reaction force sums is not available. " +
                    $"All nodes with fixations are included in reaction force sum calculation.");
                input.IncludeAllNodesWithFixationsInReactionForceSums = true;
            }
            // A null workflowInput skips this check; RecTool1 builds its default workflow input
            // only after validation.
            if (workflowInput != null && workflowInput.MultithreadedLoading)
            {
                logger.LogWarning("Multithreaded loading was requested, but it is not supported. Disabling multithreaded loading.");
                workflowInput.MultithreadedLoading = false;
            }
        }
    }
}
