/*
 * Validates that a quantity property lies within an inclusive range, optionally only when another
 * boolean property is true. The bounds are parsed once in the constructor with
 * UnitProvider.Default in the invariant culture, so a bound that cannot be parsed throws
 * ArgumentException when the attribute is created. IsValid then compares the value against both
 * bounds with CompareTo.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class QuantityRangeAttribute : LocalizedValidationAttribute
	{
		public QuantityRangeAttribute(Type quantityType, string minimum, string maximum)
		{
			IQuantity? minimumvalue;
			if (!UnitProvider.Default.TryParse(quantityType, minimum, CultureInfo.InvariantCulture, out minimumvalue))
				throw new ArgumentException("Could not parse minimum value.", nameof(minimum));
			IQuantity? maximumvalue;
			if (!UnitProvider.Default.TryParse(quantityType, maximum, CultureInfo.InvariantCulture, out maximumvalue))
				throw new ArgumentException("Could not parse maximum value.", nameof(maximum));
			Minimum = minimumvalue;
			Maximum = maximumvalue;
		}

		public QuantityRangeAttribute(Type quantityType, string minimum, string maximum, string dependentProperty)
		{
			IQuantity? minimumvalue;
			if (!UnitProvider.Default.TryParse(quantityType, minimum, CultureInfo.InvariantCulture, out minimumvalue))
				throw new ArgumentException("Could not parse minimum value.", nameof(minimum));
			IQuantity? maximumvalue;
			if (!UnitProvider.Default.TryParse(quantityType, maximum, CultureInfo.InvariantCulture, out maximumvalue))
				throw new ArgumentException("Could not parse maximum value.", nameof(maximum));
			Minimum = minimumvalue;
			Maximum = maximumvalue;
			DependentProperty = dependentProperty;
		}

		public IQuantity Maximum { get; set; }

		public IQuantity Minimum { get; set; }

		/// <summary>
		/// Name of dependent bool property that should be true for this validation to happen
		/// </summary>
		public string? DependentProperty { get; set; }

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			// Null values pass, and so do values that are not IQuantity.
			if (value == null)
				return ValidationResult.Success;

			if (!string.IsNullOrEmpty(DependentProperty))
			{
				// Only a public instance property is looked up; when it reads false, the range
				// check is skipped.
				var property = validationContext.ObjectType.GetProperty(DependentProperty, BindingFlags.Instance | BindingFlags.Public);
				if (!(bool)property?.GetValue(validationContext.ObjectInstance)!)
					return ValidationResult.Success;
			}

			if (value is IQuantity quantity)
			{
				// Both bounds are inclusive: a value equal to Minimum compares as 0 and passes.
				if (quantity.CompareTo(Minimum) < 0 || quantity.CompareTo(Maximum) > 0)
				{
					// The member name comes first in the arguments, so {1} and {2} in the default
					// text pick Minimum and Maximum.
					return CreateLocalizedResult(validationContext, LocalizationKeys.ValueMustBeBetween, "The value must be between {1} and {2}.", validationContext.MemberName, Minimum, Maximum);
				}
				return ValidationResult.Success;
			}
			return ValidationResult.Success;
		}

		enum LocalizationKeys
		{
			ValueMustBeBetween
		}
	}
}
