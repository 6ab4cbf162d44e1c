/*
 * Applies an existing-file check to a path property only when another property of the same object
 * equals a chosen value. The condition is tested first, then empty input is judged against
 * AcceptNull. Next the path is resolved against an optional base-path property and checked with
 * File.Exists, with any exception treated as a missing file.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class ExistingFileIfAttribute : LocalizedValidationAttribute
{
	private enum LocalizationKeys {
		FileDoesNotExist,
		FileCannotBeNull
		}

	/// <summary>
	/// Without a condition property the check runs unconditionally, accepting empty values and
	/// applying no base path.
	/// </summary>
	public ExistingFileIfAttribute() : this(true, null, null)
	{
	}

	public ExistingFileIfAttribute(bool acceptNull, string basePathProperty, string conditionProperty)
	{
		AcceptNull = acceptNull;
		BasePathProperty = basePathProperty;
		ConditionProperty = conditionProperty;
		// The three-argument form expects the condition property to be true.
		ConditionValue = true;
	}

	public ExistingFileIfAttribute(bool acceptNull, string basePathProperty, string conditionProperty, bool conditionValue)
	{
		AcceptNull = acceptNull;
		BasePathProperty = basePathProperty;
		ConditionProperty = conditionProperty;
		ConditionValue = conditionValue;
	}

	public string ConditionProperty { get; set; }

	public object ConditionValue { get; set; }

	public bool AcceptNull { get; private set; }

	public string BasePathProperty { get; set; }

	protected override ValidationResult IsValid(object value, ValidationContext validationContext)
	{
		if (ConditionProperty != null)
		{
			// Perform validation only if condition is met
			var conditionProperty = TypeDescriptor.GetProperties(validationContext.ObjectInstance)[ConditionProperty];
			// The comparison uses object.Equals on boxed values, so a bool property equal to
			// ConditionValue lets validation continue and any other value skips it. Because this
			// runs before the null check, an unmet condition passes even when AcceptNull is false.
			// The condition name must exist among the object's properties.
			if (!Equals(conditionProperty.GetValue(validationContext.ObjectInstance), ConditionValue))
				return ValidationResult.Success;
		}
		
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
