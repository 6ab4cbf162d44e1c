using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class GreaterThanOrEqualToAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		ValueMustBeGreaterThanOrEqualTo,
		}

	private readonly string dependentProperty;
	private readonly double minimum;

	public GreaterThanOrEqualToAttribute(double minimum)
	{
		this.minimum = minimum;
	}

	public GreaterThanOrEqualToAttribute(double minimum, string dependent)
	{
		dependentProperty = dependent;
		this.minimum = minimum;
	}

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null)
			return ValidationResult.Success;
		if(!string.IsNullOrEmpty(dependentProperty))
		{
			// The dependent name must refer to a public instance bool property; a false value
			// skips the range check.
			var prop = validationContext.ObjectType.GetProperty(dependentProperty, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

			if((bool)prop.GetValue(validationContext.ObjectInstance) == false)
			{
				return ValidationResult.Success;
			}
		}
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			// The minimum itself is allowed: with minimum 1, a Value of 1 passes and 0.5 fails.
			if (doubleValue.Value < minimum)
				return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanOrEqualTo, "The value must be greater than or equal to {1}", validationContext.MemberName, minimum);
			return ValidationResult.Success;
		}

		if (Convert.ToDouble(value) < minimum)
			return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThanOrEqualTo, "The value must be greater than or equal to {1}", validationContext.MemberName, minimum);
		return ValidationResult.Success;
	}
}
