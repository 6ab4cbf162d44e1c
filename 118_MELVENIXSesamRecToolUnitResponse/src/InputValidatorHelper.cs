/*
 * Holds checks for the command-line options: one throws when a file is missing from a directory,
 * and an extension on run-option arrays yields an error when unit nodal responses are requested
 * without any target.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

internal static class InputValidatorHelper
{
    public static void AssertFileExistsInDirectory(string filePath, string directoryPath)
    {
        // This throws instead of returning a result, so the caller has to handle
        // ValidationException.
        if (!directoryPath.FileExistsInDirectory(filePath))
        {
            throw new ValidationException($"Input file {filePath} does not exist in {directoryPath}.");
        }
    }

    public static IEnumerable<ValidationResult> ValidateUnitNodalResponse(
        this RunOptions[]? runOptions,
        int[]? nodes,
        int[]? crossSectionTypes,
        string? simaForcePath,
        string? bladedPosPath)
    {
        // A null array means no run options were given, so no error is yielded.
        if (runOptions is null)
        {
            yield break;
        }

        // Without UnitNodalResponses no target is needed, so nothing is yielded.
        if (!runOptions.Contains(RunOptions.UnitNodalResponses))
        {
            yield break;
        }

        // Any one of nodes, cross-section types or a non-blank SIMA force or Bladed position path
        // is enough to satisfy the rule.
        if (nodes is null || !nodes.Any())
        {
            if (crossSectionTypes is null || !crossSectionTypes.Any())
            {
                if (string.IsNullOrWhiteSpace(simaForcePath) && string.IsNullOrWhiteSpace(bladedPosPath))
                {
                    yield return new ValidationResult(
                        "Neither -n nor -c nor --nodes-sima-force nor --nodes-bladed-pos were specified for UnitNodalResponse");
                }
            }
        }
    }
}
