using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Requires this value to be at most the current value of another property on the same object.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class LessThanOrEqualToValueOfAttribute : LocalizedValidationAttribute
{
	private const string DefaultErrorMessage = "The value of {0} must be less than or equal to {1}.";
	private enum LocalizationKeys {
		ValueMustBeLessThanOrEqualTo,
		}
	private readonly string propertyName;

	public LessThanOrEqualToValueOfAttribute(string propertyName)
	{
		this.propertyName = propertyName;
	}

	/// <summary>
	/// The compared property must be public and instance; otherwise the lookup returns null and
	/// GetValue throws.
	/// </summary>
	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		// Skip treatment if it's null
		if (value == null)
			return ValidationResult.Success;

		// Otherwise we try to compare values
		var otherValue = validationContext.ObjectType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).GetValue(validationContext.ObjectInstance);

		if (IsLessThanOrEqualTo(value, otherValue))
			return ValidationResult.Success;
		return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeLessThanOrEqualTo, string.Format(DefaultErrorMessage, validationContext.MemberName, otherValue), validationContext.MemberName, otherValue);
	}

	/// <summary>
	/// Indicated if the value is less than or equal to the other
	/// </summary>
	/// <param name="value">Value to test</param>
	/// <param name="otherValue">Other value</param>
	/// <returns>True if the value is less than or equal to the other value</returns>
	private bool IsLessThanOrEqualTo(object value, object otherValue)
	{
		// An unset other value means no upper bound.
		if (otherValue == null)
			return true;
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			// Both values must be quantities; the comparison uses raw Values with no unit
			// conversion.
			var otherDoubleValue = (IQuantity) otherValue;
			return doubleValue.Value <= otherDoubleValue.Value;
		}

		var doubleValue1 = Convert.ToDouble(value);
		var doubleValue2 = Convert.ToDouble(otherValue);
		return doubleValue1 <= doubleValue2;
	}
}
