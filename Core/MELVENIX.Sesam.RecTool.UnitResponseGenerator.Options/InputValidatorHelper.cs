/*
 * Provides two input checks. The first requires that a file path resolves inside a given directory
 * and exists, and throws ValidationException otherwise. The second is a lazy iterator that yields
 * at most one ValidationResult, when nodal response runs are requested without any node source.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

public static class InputValidatorHelper 
{
    public static void AssertFileExistsInDirectory(string filePath, string directoryPath)
    {
        // One separator is appended after trimming so the prefix test matches whole directory
        // names: with directory /data the prefix is /data/, so /data2/x.txt fails. GetFullPath
        // also resolves ".." segments before the case-insensitive comparison.
        var dirFullPath = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var filePathFromFullPath = Path.GetFullPath(filePath);

        if (!filePathFromFullPath.StartsWith(dirFullPath, StringComparison.OrdinalIgnoreCase) || !File.Exists(filePathFromFullPath))
        {
            throw new ValidationException($"Input file {filePath} does not exist in {directoryPath}.");
        }
    }

    /// <summary>
    /// Only has an effect when UnitNodalResponse is requested; then at least one node,
    /// cross-section type, non-blank force path or non-blank Bladed position path must be given.
    /// </summary>
    public static IEnumerable<ValidationResult> ValidateUnitNodalResponse(this RunOptions[] runOptions, int[] nodes, int[] crossSectionTypes, string simaForcePath, string bladedPosPath)
    {
        // As an iterator, nothing runs until the result is enumerated, and a null run-option array
        // yields no errors.
        if (runOptions == null)
        {
            yield break;
        }

        if (!runOptions.Contains(RunOptions.UnitNodalResponse))
        {
            yield break;
        }

        // Empty arrays count as absent, and paths made only of whitespace count as blank.
        if ((nodes == null || !nodes.Any())
            && (crossSectionTypes == null || !crossSectionTypes.Any())
            && string.IsNullOrWhiteSpace(simaForcePath)
            && string.IsNullOrWhiteSpace(bladedPosPath))
        {
            yield return new ValidationResult("Neither -n nor -c nor --nodes-sima-force nor --nodes-bladed-pos were specified for UnitNodalResponse");
        }
    }
}
