/*
 * Rejects integer sequences that contain a repeated value; any other value, null included, passes.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

internal class DistinctElementsAttribute : ValidationAttribute
{
    public override bool IsValid(object? value)
    {
        if (value is not IEnumerable<int> array)
        {
            return true;
        }

        var arrayToValidate = array as int[] ?? array.ToArray();
        var distinctValues = arrayToValidate.Distinct().Count();
        var allValues = arrayToValidate.Length;

        // Example: [3, 5, 3] gives 2 distinct of 3 values, so it fails.
        return distinctValues == allValues;
    }
}
