/*
 * Accepts null, or an array whose element type is exactly the given type and whose every element
 * passes EnumDataTypeAttribute for that type; anything else gets the same error message.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.CLI;

public class EnumDataTypeArrayAttribute(Type type) : ValidationAttribute
{
    protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
    {
        if (value == null)
        {
            return ValidationResult.Success;
        }

        // A List of the enum or an int[] fails here even when its values would be valid.
        if (value is not Array arr || arr.GetType().GetElementType() != type)
        {
            return new ValidationResult(GetErrorMessage());
        }

        var enumValidator = new EnumDataTypeAttribute(type);

        return !arr.Cast<object>().Any(x => !enumValidator.IsValid(x))
            ? ValidationResult.Success
            : new ValidationResult(GetErrorMessage());
    }

    private string GetErrorMessage() => $"Invalid data type. The allowed type is array of {type.Name}.";
}
