/*
 * Checks that a property's text is a usable path. Null or empty text passes only when AcceptNull
 * is true; other text must contain no character from Path.GetInvalidPathChars.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class ValidPathAttribute : LocalizedValidationAttribute
	{
		public ValidPathAttribute(bool acceptNull = true)
		{
			AcceptNull = acceptNull;
		}

		public bool AcceptNull { get; private set; }

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			if (value == null || string.IsNullOrEmpty(value.ToString()))
			{
				if (AcceptNull)
					return ValidationResult.Success;

				return CreateLocalizedResult(validationContext, LocalizationKeys.PathCannotBeNull, "The directory cannot be null.");
			}
			if (IsPathValid(value.ToString()!))
				return ValidationResult.Success;

			return CreateLocalizedResult(validationContext, LocalizationKeys.InvalidPath, "The path is invalid.");
		}

		/// <summary>
		/// A rooted path is checked after its root is removed. On Windows, C:\data\a.txt has the
		/// root C:\ of length 3, which leaves data\a.txt to check, and a bare root such as C:\
		/// leaves an empty remainder that passes.
		/// </summary>
		private static bool IsPathValid(string path)
		{
			if (Path.IsPathRooted(path))
			{
				var pathRoot = Path.GetPathRoot(path);
				if (pathRoot != null)
				{
					var filename = path[pathRoot.Length..];
					if (filename == string.Empty)
						return true;
					else if (Path.IsPathRooted(pathRoot) && filename.IndexOfAny(Path.GetInvalidPathChars()) == -1)
						return true;
				}
			}
			else
			{
				return path?.IndexOfAny(Path.GetInvalidPathChars()) == -1;
			}
			return false;
		}

		private enum LocalizationKeys
		{
			InvalidPath,
			PathCannotBeNull,
		}
	}
}
