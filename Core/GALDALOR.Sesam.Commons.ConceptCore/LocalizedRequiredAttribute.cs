/*
 * Fails a property only when its value is null, so empty strings or empty collections pass.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class LocalizedRequiredAttribute : LocalizedValidationAttribute
{
	public LocalizedRequiredAttribute(object messageKey)
	{
		MessageKey = messageKey;
	}

	public object MessageKey { get; private set; }

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		// The caller's key is looked up against the validated object's type, and the member name
		// fills {0}.
		if (value == null)
			return CreateContextLocalizedResult(validationContext, MessageKey, "A value is required.", validationContext.MemberName);
		return ValidationResult.Success;
	}
}
