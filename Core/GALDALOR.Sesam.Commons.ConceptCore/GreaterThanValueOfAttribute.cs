using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Requires this value to be strictly above the current value of another property on the same
/// object.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class GreaterThanValueOfAttribute : LocalizedValidationAttribute
{
	private const string DefaultErrorMessage = "The value of {0} must be greater than {1}.";
	private enum LocalizationKeys {
		ValueMustBeGreaterThan,
		}
	private readonly string propertyName;

	public GreaterThanValueOfAttribute(string propertyName)
	{
		this.propertyName = propertyName;
	}

	/// <summary>
	/// The named property must exist as a public instance property, otherwise GetValue is called on
	/// null and throws.
	/// </summary>
	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		// Skip treatment if it's null
		if (value == null)
			return ValidationResult.Success;

		// Otherwise we try to compare values
		var otherValue = validationContext.ObjectType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).GetValue(validationContext.ObjectInstance);

		if (IsGreaterThan(value, otherValue))
			return ValidationResult.Success;
		return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThan, string.Format(DefaultErrorMessage, validationContext.MemberName, otherValue), validationContext.MemberName, otherValue);
	}

	/// <summary>
	/// Indicated if the value is greater than the other
	/// </summary>
	/// <param name="value">Value to test</param>
	/// <param name="otherValue">Other value</param>
	/// <returns>True if the value is greater than the other value</returns>
	private bool IsGreaterThan(object value, object otherValue)
	{
		// A null other value always passes.
		if (otherValue == null)
			return true;
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			// Both must be quantities; only raw Values are compared, e.g. 5 > 5 fails.
			var otherDoubleValue = (IQuantity) otherValue;
			return doubleValue.Value > otherDoubleValue.Value;
		}

		var doubleValue1 = Convert.ToDouble(value);
		var doubleValue2 = Convert.ToDouble(otherValue);
		return doubleValue1 > doubleValue2;
	}
}
