using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	///     Provides validation of ModelCore.IReference values
	/// </summary>
	public class RequiredReferenceAttribute : LocalizedValidationAttribute
	{
		/// <summary>
		/// Same condition rules as RequiredIf. The value itself must be an IReference even when the
		/// reference is empty.
		/// </summary>
		public RequiredReferenceAttribute()
			: this(null)
		{
		}

		/// <param name="conditionProperty"> A boolean property that indicates whether the property with this attribute is required.</param>
		public RequiredReferenceAttribute(string? conditionProperty)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = true;
		}

		/// <param name="conditionProperty"> A property indicates whether the property with this attribute is required.</param>
		/// <param name="conditionValue"> The value of the conditionProperty that must apply for this property to be required.</param>
		public RequiredReferenceAttribute(string? conditionProperty, object? conditionValue)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = conditionValue;
		}

		/// <summary>
		/// A boolean property that indicates whether the property with this attribute is required.
		/// </summary>
		public string? ConditionProperty { get; set; }

		public object? ConditionValue { get; set; }

		enum LocalizationKeys
		{
			ReferenceNotSpecified,
		}

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			if (ConditionProperty != null)
			{
				// get the value of condition property to test this validation execution
				if (!Equals(TypeDescriptor.GetProperties(validationContext.ObjectInstance)[ConditionProperty]!.GetValue(validationContext.ObjectInstance), ConditionValue))
				{
					return ValidationResult.Success;
				}
			}

			// This check runs only after the condition holds. A null value or one that is not an
			// IReference throws instead of returning a validation result.
			if (!(value is IReference reference))
			{
				throw new ArgumentNullException(nameof(value));
			}

			if (reference.Value == null)
				return CreateLocalizedResult(validationContext, LocalizationKeys.ReferenceNotSpecified, "The reference is not specified.", reference.GetReferencedType().Name);

			return ValidationResult.Success;
		}
	}
}
