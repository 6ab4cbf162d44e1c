/*
 * Checks each element of a collection against an inclusive integer range and reports the first
 * element outside it; null passes and a non-collection value throws.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
internal class EachElementInRangeAttribute(int minValue, int maxValue) : ValidationAttribute
{
    /// <summary>
    /// Built once from the constructor bounds and reused for every element.
    /// </summary>
    private readonly RangeAttribute _range = new(minValue, maxValue);

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is null)
        {
            return ValidationResult.Success;
        }

        var list = value as IEnumerable;
        if (!(value is IEnumerable))
        {
            throw new ArgumentException("This attribute can only be applied to arrays or collections.");
        }

        // Each element gets its own ValidationContext, and the Select is lazy, so the foreach
        // below stops checking at the first failing element.
        var validationResults = list
            .Cast<object>()
            .ToList()
            .Select(element => _range.GetValidationResult(element, new ValidationContext(element)))
            .Where(validationResult => validationResult != ValidationResult.Success);

        foreach (var validationResult in validationResults)
        {
            return validationResult;
        }

        return ValidationResult.Success;
    }
}
