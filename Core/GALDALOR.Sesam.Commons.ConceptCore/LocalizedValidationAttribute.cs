/*
 * Base for validation attributes that build failure messages from an ILocalizable validated
 * object, falling back to a given default text otherwise. Both helpers pick the text first, then
 * apply string.Format with the caller's arguments.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class LocalizedValidationAttribute : ValidationAttribute
{
	/// <summary>
	/// Gets the localization type
	/// </summary>
	/// <returns>The localization type</returns>
	protected virtual Type GetLocalizationType()
	{
		// Keys are looked up against the concrete attribute type unless a subclass overrides this.
		return GetType();
	}

	protected ValidationResult CreateLocalizedResult(ValidationContext validationContext, object key, string alt, params object[] args)
	{
		var msg = alt;
		if (validationContext.ObjectInstance != null)
		{
			if (validationContext.ObjectInstance is ILocalizable localizable)
			{
				msg = localizable.GetLocalizedString(GetLocalizationType(), key);
			}
		}
		return new ValidationResult(string.Format(msg, args));
	}
	
	protected ValidationResult CreateContextLocalizedResult(ValidationContext validationContext, object key, string alt, params object[] args)
	{
		var msg = alt;
		if (validationContext.ObjectInstance != null)
		{
			if (validationContext.ObjectInstance is ILocalizable localizable)
			{
				// Here the lookup uses the validated object's type instead of the attribute type.
				msg = localizable.GetLocalizedString(validationContext.ObjectType, key);
			}
		}
		return new ValidationResult(string.Format(msg, args));
	}
}
