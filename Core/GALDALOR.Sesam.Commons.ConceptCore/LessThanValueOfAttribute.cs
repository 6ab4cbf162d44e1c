using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Requires this value to be strictly below the current value of another property on the same
/// object.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class LessThanValueOfAttribute : LocalizedValidationAttribute
{
	private const string DefaultErrorMessage = "The value of {0} must be less than {1}.";
	private enum LocalizationKeys {
		ValueMustBeLessThan, 
		}
	private readonly string propertyName;

	public LessThanValueOfAttribute(string propertyName)
	{
		this.propertyName = propertyName;
	}

	/// <summary>
	/// An unknown or non-public property name makes GetValue throw instead of failing validation.
	/// </summary>
	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		// Skip treatment if it's null
		if (value == null)
			return ValidationResult.Success;

		// Otherwise we try to compare values
		var otherValue = validationContext.ObjectType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).GetValue(validationContext.ObjectInstance);

		if (IsLessThan(value, otherValue))
			return ValidationResult.Success;
		return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeLessThan, string.Format(DefaultErrorMessage, validationContext.MemberName, otherValue), validationContext.MemberName, otherValue);
	}

	/// <summary>
	/// Indicated if the value is less than the other
	/// </summary>
	/// <param name="value">Value to test</param>
	/// <param name="otherValue">Other value</param>
	/// <returns>True if the value is less than the other value</returns>
	private bool IsLessThan(object value, object otherValue)
	{
		// A null other value always passes.
		if (otherValue == null)
			return true;
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			// A quantity value needs a quantity other value or the cast throws; equal Values fail.
			var otherDoubleValue = (IQuantity) otherValue;
			return doubleValue.Value < otherDoubleValue.Value;
		}

		var doubleValue1 = Convert.ToDouble(value);
		var doubleValue2 = Convert.ToDouble(otherValue);
		return doubleValue1 < doubleValue2;
	}
}
