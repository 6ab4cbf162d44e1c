/*
 * Validation attribute that requires an array whose element type is exactly the configured enum
 * type and whose elements are each accepted by the framework's EnumDataTypeAttribute for that
 * enum. Null passes.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

public class EnumDataTypeArrayAttribute : ValidationAttribute
{
    private Type _enumType;

    public EnumDataTypeArrayAttribute(Type type) => _enumType = type;

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        if (value is null)
        {
            return ValidationResult.Success;
        }

        // The element type must match exactly, so an int[] or an array of another enum fails with
        // the same message.
        if (value is not Array arr || arr.GetType().GetElementType() != _enumType)
        {
            return new ValidationResult(GetErrorMessage());
        }

        var enumValidator = new EnumDataTypeAttribute(_enumType);

        // A single element the enum validator rejects makes the whole array invalid.
        return arr.Cast<object>().Any(x => !enumValidator.IsValid(x)) ? new ValidationResult(GetErrorMessage()) : ValidationResult.Success;
    }

    private string GetErrorMessage() => $"Invalid data type. The allowed type is array of {_enumType.Name}.";
}
