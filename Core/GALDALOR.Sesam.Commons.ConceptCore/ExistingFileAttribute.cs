/*
 * Checks that a property's string form names an existing file, and can resolve relative paths
 * against another property of the same object. Empty input is judged by AcceptNull. The path is
 * then joined to the base path when needed, and File.Exists decides, with any exception treated as
 * a missing file.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class ExistingFileAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		FileDoesNotExist,
		FileCannotBeNull
		}

	/// <summary>
	/// Parameterless use accepts null or empty values and applies no base path.
	/// </summary>
	public ExistingFileAttribute() : this(true, null)
	{
	}

	public ExistingFileAttribute(bool acceptNull, string basePathProperty)
	{
		AcceptNull = acceptNull;
		BasePathProperty = basePathProperty;
	}

	public bool AcceptNull { get; private set; }

	public string BasePathProperty { get; set; }

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (value == null || string.IsNullOrEmpty(value.ToString()))
		{
			if (AcceptNull)
				return ValidationResult.Success;
			return CreateLocalizedResult(validationContext, LocalizationKeys.FileCannotBeNull, "The file cannot be null.");
		}
		var filePath = value.ToString();
		if (BasePathProperty != null)
		{
			// Get base path property
			var basePathProperty = TypeDescriptor.GetProperties(validationContext.ObjectInstance)[BasePathProperty];
			if (basePathProperty == null)
			{
				throw new InvalidOperationException(BasePathProperty + " not found.");
			}

			// Combine with base path if any
			var basePath = basePathProperty.GetValue(validationContext.ObjectInstance) as string;
			// Rooted paths are kept as given. A relative value such as in.txt under base path work
			// becomes work/in.txt, or work\in.txt on Windows. A null base path leaves the value
			// unchanged.
			if (basePath != null && !Path.IsPathRooted(filePath))
			{
				filePath = Path.Combine(basePath, filePath);
			}
		}
		if (FileExists(filePath))
			return ValidationResult.Success;
		return CreateLocalizedResult(validationContext, LocalizationKeys.FileDoesNotExist, "The file does not exist.");
	}

	private static bool FileExists(string path)
	{
		try
		{
			return File.Exists(path);
		}
		catch (Exception)
		{
			return false;
		}
	}
}
