/*
 * Fails a property only when its value is null, so an empty string passes. The error text uses the
 * key given to the constructor through CreateContextLocalizedResult, with the member name as
 * argument.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class RequiredExAttribute : LocalizedValidationAttribute
	{
		public RequiredExAttribute()
			: base()
		{
		}

		public RequiredExAttribute(object key)
			: base()
		{
			localizationKey = key;
		}

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			if (value != null)
				return ValidationResult.Success;

			return CreateContextLocalizedResult(validationContext, localizationKey, "The value is required.", validationContext.MemberName);
		}

		enum LocalizationKeys
		{
			ValueIsRequired,
		}

		private readonly object localizationKey;
	}
}
