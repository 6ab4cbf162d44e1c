/*
 * Checks that a unit string on a WorkspaceBase is one of the units that workspace lists for
 * UnitType.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ValidUnitAttribute : LocalizedValidationAttribute
	{
		public ValidUnitAttribute(Type type)
		{
			UnitType = type;
		}

		public Type UnitType { get; private set; }

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			// Non-string values pass, and so does any object that is not a WorkspaceBase, because
			// the unit list comes from the workspace.
			if (value is not string valueString)
				return ValidationResult.Success;

			if (validationContext.ObjectInstance is WorkspaceBase workspaceBase
				&& !workspaceBase.GetUnits(UnitType).Contains(valueString))
				return CreateLocalizedResult(validationContext, LocalizationKeys.InvalidUnit, "Invalid unit", validationContext.MemberName);

			return ValidationResult.Success;
		}

		private enum LocalizationKeys
		{
			InvalidUnit
		}
	}
}
