using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class GreaterThanAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		ValueMustBeGreaterThan
		}

	private readonly double limit;
	/// <summary>
	/// When true, failures go through CreateContextLocalizedResult with locallizationKey; the
	/// one-argument constructor leaves it false.
	/// </summary>
	private readonly bool useValidationContextInstance;
	private readonly object locallizationKey;

	public GreaterThanAttribute(double limit)
	{
		this.limit = limit;
	}

	public GreaterThanAttribute(double limit, bool contextInstance, object key)
	{
		this.limit = limit;
		useValidationContextInstance = contextInstance;
		locallizationKey = key;
	}

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null)
			return ValidationResult.Success;
		var doubleValue = value as IQuantity;
		if (doubleValue != null)
		{
			// Equality fails: with limit 5, a Value of 5 is rejected and the default text reads
			// "The value must be greater than 5", since {1} takes the limit.
			if (doubleValue.Value <= limit)
			{
				if (useValidationContextInstance)
				{
					return CreateContextLocalizedResult(validationContext, locallizationKey, "The value must be greater than {1}", validationContext.MemberName, limit);
				}
				return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThan, "The value must be greater than {1}", validationContext.MemberName, limit);
			}
			return ValidationResult.Success;
		}

		if (Convert.ToDouble(value) <= limit)
		{
			if (useValidationContextInstance)
			{
				return CreateContextLocalizedResult(validationContext, locallizationKey, "The value must be greater than {1}", validationContext.MemberName, limit);
			}

			return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeGreaterThan, "The value must be greater than {1}", validationContext.MemberName, limit);
		}
		return ValidationResult.Success;
	}
}
