using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class GreaterThanZeroAttribute : LocalizedValidationAttribute
{
	private const string DefaultErrorMessage = "The value must be greater than zero.";
	private enum LocalizationKeys {
		ValueMustBeGreaterThanZero,
		}

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null)
			return ValidationResult.Success;
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			if (doubleValue.Value <= 0.0)
				return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanZero, DefaultErrorMessage, validationContext.MemberName);
			return ValidationResult.Success;
		}

		// Zero itself fails here, because the test is less-than-or-equal.
		if (Convert.ToDouble(value) <= 0.0)
			return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanZero, DefaultErrorMessage, validationContext.MemberName);
		return ValidationResult.Success;
	}
}
