/*
 * Checks that a property's string form names an existing directory. Null or empty text passes or
 * fails according to AcceptNull, which defaults to true. Any other text is tested with
 * Directory.Exists.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class ExistingDirectoryAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		DirectoryDoesNotExist,
		DirectoryCannotBeNull
		}

	public ExistingDirectoryAttribute(bool acceptNull = true)
	{
		AcceptNull = acceptNull;
	}

	public bool AcceptNull { get; private set; }

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null || string.IsNullOrEmpty(value.ToString()))
		{
			if (AcceptNull)
				return ValidationResult.Success;
			return CreateLocalizedResult(validationContext, LocalizationKeys.DirectoryCannotBeNull, "The directory cannot be null.");
		}
		if (DirectoryExists(value.ToString()))
			return ValidationResult.Success;
		return CreateLocalizedResult(validationContext, LocalizationKeys.DirectoryDoesNotExist, "The directory does not exist.");
	}

	/// <summary>
	/// Any exception from the check counts as a missing directory, so an unusable path yields the
	/// DirectoryDoesNotExist message instead of escaping validation.
	/// </summary>
	private static bool DirectoryExists(string path)
	{
		try
		{
			return Directory.Exists(path);
		}
		catch (Exception)
		{
			return false;
		}
	}
}
