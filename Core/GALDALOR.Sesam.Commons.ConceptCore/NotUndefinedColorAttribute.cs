/*
 * Rejects a Color property set to Colors.Undefined; null passes and any other color is accepted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using OBBEBEX.One.Graphics;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class NotUndefinedColorAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		UndefinedNotValid,
		}
	/// <summary>
	/// Performs the validation
	/// </summary>
	/// <param name="value">Value to validate</param>
	/// <param name="validationContext"></param>
	/// <returns>Validation Result</returns>
	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null)
			return ValidationResult.Success;

		// The value is cast to Color before the comparison, so the property must hold a Color. The
		// failure text is looked up under UndefinedNotValid with no format arguments.
		if (((Color)value).Equals(Colors.Undefined))
		{
			return CreateLocalizedResult(validationContext, LocalizationKeys.UndefinedNotValid, "Undefined color is not allowed.");
		}

		return ValidationResult.Success;
	}
}
