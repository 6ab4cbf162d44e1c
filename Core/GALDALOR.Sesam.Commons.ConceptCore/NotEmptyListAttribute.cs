/*
 * Rejects an IList property with zero items; null and values that are not an IList pass.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class NotEmptyListAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		ListCannotBeEmpty,
		}

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null)
			return ValidationResult.Success;

		if (value is IList list)
		{
			// Arrays count as IList here. The member name is passed as {0} to the localized
			// ListCannotBeEmpty text.
			if (list.Count == 0)
				return CreateLocalizedResult(validationContext, LocalizationKeys.ListCannotBeEmpty, "The list cannot be empty.", validationContext.MemberName);
		}
		return ValidationResult.Success;
	}
}
