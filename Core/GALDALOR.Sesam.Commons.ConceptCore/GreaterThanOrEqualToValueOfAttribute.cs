using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Requires this value to be at least the current value of another property on the same object.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class GreaterThanOrEqualToValueOfAttribute : LocalizedValidationAttribute
{
	private const string DefaultErrorMessage = "The value of {0} must be greater than or equal to {1}.";
	private enum LocalizationKeys {
		ValueMustBeGreaterThanOrEqualTo,
		}
	private readonly string propertyName;

	public GreaterThanOrEqualToValueOfAttribute(string propertyName)
	{
		this.propertyName = propertyName;
	}

	/// <summary>
	/// The other property must exist and be public; GetProperty returns null for an unknown name
	/// and GetValue then throws.
	/// </summary>
	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		// Skip treatment if it's null
		if (value == null)
			return ValidationResult.Success;

		// Otherwise we try to compare values
		var otherValue = validationContext.ObjectType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).GetValue(validationContext.ObjectInstance);

		if (IsGreaterThanOrQualTo(value, otherValue))
			return ValidationResult.Success;
		// The English fallback is formatted before the call, so the localized text and the
		// fallback both get the name and other value.
		return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanOrEqualTo, string.Format(DefaultErrorMessage, validationContext.MemberName, otherValue), validationContext.MemberName, otherValue);
	}

	/// <summary>
	/// Indicated if the value is greater than the other
	/// </summary>
	/// <param name="value">Value to test</param>
	/// <param name="otherValue">Other value</param>
	/// <returns>True if the value is greater or equal than the other value</returns>
	private bool IsGreaterThanOrQualTo(object value, object otherValue)
	{
		// An unset other value imposes no limit.
		if (otherValue == null)
			return true;
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			// If this value is a quantity the other must be one too, or the cast throws. Units are
			// not converted, only Value is compared.
			var otherDoubleValue = (IQuantity) otherValue;
			return doubleValue.Value >= otherDoubleValue.Value;
		}

		var doubleValue1 = Convert.ToDouble(value);
		var doubleValue2 = Convert.ToDouble(otherValue);
		return doubleValue1 >= doubleValue2;
	}
}
