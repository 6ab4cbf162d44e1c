using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class EnabledAndGreaterThanZeroAttribute : LocalizedValidationAttribute
{
	private const string DefaultErrorMessage = "The value must be greater than zero.";
	private enum LocalizationKeys {
		ValueMustBeGreaterThanZero,
		}

	private readonly string dependentProperty;

	public EnabledAndGreaterThanZeroAttribute(string dependent)
	{
		dependentProperty = dependent;
	}

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null)
			return ValidationResult.Success;
		if(!string.IsNullOrEmpty(dependentProperty))
		{
			// The dependent name must match a public instance property holding a bool, because the
			// lookup result is used and cast without a check.
			var prop = validationContext.ObjectType.GetProperty(dependentProperty, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			
			if((bool)prop.GetValue(validationContext.ObjectInstance) == false)
			{
				return ValidationResult.Success;
			}
		}
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			if (doubleValue.Value <= 0.0)
				return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanZero, DefaultErrorMessage, validationContext.MemberName);
			return ValidationResult.Success;
		}

		if (Convert.ToDouble(value) <= 0.0)
			return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanZero, DefaultErrorMessage, validationContext.MemberName);
		return ValidationResult.Success;
	}
}
