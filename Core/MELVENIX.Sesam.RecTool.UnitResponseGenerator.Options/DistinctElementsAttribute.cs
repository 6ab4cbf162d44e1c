/*
 * Validation attribute that accepts a sequence of ints only when it holds no repeated element.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

internal class DistinctElementsAttribute : ValidationAttribute
{
    public override bool IsValid(object? value)
    {
        // Null and any value that is not an int sequence pass, so other types are never rejected.
        if (value is not IEnumerable<int> vals)
            return true;

        var valArray = (vals as int[]) ?? vals.ToArray();
        // Example: [3, 5, 3] has 2 distinct values against a length of 3, so it fails.
        return valArray.Distinct().Count() == valArray.Length;
    }
}
