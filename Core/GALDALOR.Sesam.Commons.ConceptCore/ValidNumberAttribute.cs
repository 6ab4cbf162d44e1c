/*
 * Fails a number or quantity property only when its value is NaN. Null passes, and so do
 * infinities and every other number.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ValidNumberAttribute : LocalizedValidationAttribute
	{
		private readonly bool useValidationContextInstance;
		private readonly object localizationKey;

		public ValidNumberAttribute()
		{
		}

		public ValidNumberAttribute(bool useContextInstance, object key)
		{
			useValidationContextInstance = useContextInstance;
			localizationKey = key;
		}

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			if (value == null)
				return ValidationResult.Success;

			double v;
			if (value is IQuantity d)
			{
				v = d.Value;
			}
			else
			{
				v = Convert.ToDouble(value);
			}
			if (double.IsNaN(v))
			{
				// With useContextInstance, the caller's key is localized against the validation
				// context; otherwise this class's own ValueMustBeDefined key is used.
				if (useValidationContextInstance)
				{
					return CreateContextLocalizedResult(validationContext, localizationKey, "The value must be defined.", validationContext.MemberName);
				}
				return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeDefined, "The value must be defined.", validationContext.MemberName);
			}
			return ValidationResult.Success;
		}

		private enum LocalizationKeys
		{
			ValueMustBeDefined
		}
	}
}
