using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Marks a value as required only when ConditionProperty equals ConditionValue. If no condition
	/// is set, the value is always required.
	/// </summary>
	public class RequiredIfAttribute : LocalizedValidationAttribute
	{
		public RequiredIfAttribute()
			: this(null)
		{
		}

		/// <param name="conditionProperty"> A boolean property that indicates whether the property with this attribute is required.</param>
		public RequiredIfAttribute(string? conditionProperty)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = true;
		}

		/// <param name="conditionProperty"> A property indicates whether the property with this attribute is required.</param>
		/// <param name="conditionValue"> The value of the conditionProperty that must apply for this property to be required.</param>
		public RequiredIfAttribute(string? conditionProperty, object? conditionValue)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = conditionValue;
		}

		public object? ConditionValue { get; set; }

		/// <summary>
		/// A boolean property that indicates whether the property with this attribute is required.
		/// </summary>
		public string? ConditionProperty { get; set; }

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

			// the validation is executed because the value of condition property is true, so test the required - value is not null
			if (value != null && value is not string || !string.IsNullOrWhiteSpace((string)value))
				return ValidationResult.Success;

			return CreateLocalizedResult(validationContext, LocalizationKeys.FieldIsRequired, "The field is required", validationContext.MemberName);
		}

		enum LocalizationKeys
		{
			FieldIsRequired
		}
	}
}
