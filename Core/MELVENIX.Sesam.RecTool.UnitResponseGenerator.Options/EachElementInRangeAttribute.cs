/*
 * Validation attribute that checks each element of a collection against one integer RangeAttribute
 * and reports the first element outside it. Null passes, but a non-collection value throws instead
 * of failing validation. Each element is validated with its own ValidationContext, and the lazy
 * query stops at the first failure.
 */
#nullable enable
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
internal class EachElementInRangeAttribute : ValidationAttribute
{
    /// <summary>
    /// The bounds are inclusive, so with (1, int.MaxValue) an element of 0 fails and 1 passes.
    /// </summary>
    private readonly RangeAttribute range;

    public EachElementInRangeAttribute(int minValue, int maxValue) => range = new RangeAttribute(minValue, maxValue);

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is null)
        {
            return ValidationResult.Success;
        }

        if (value is not System.Collections.IEnumerable asCollection)
        {
            throw new ArgumentException($"This attribute can only be applied to arrays or collections.");
        }

        var elements = asCollection.Cast<object>().ToList();

        var rangeValidator = elements
            .Select(element => range.GetValidationResult(element, new ValidationContext(element)))
            .Where(validationResult => validationResult != ValidationResult.Success);

        foreach (var validationResult in rangeValidator)
        {
            // The first failure is returned: for [2, 0, -1] with range 1 to int.MaxValue, the
            // result is the failure for 0 only.
            return validationResult;
        }

        return ValidationResult.Success;
    }
}
