using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ValidNumberIfAttribute : ValidNumberAttribute
	{
		/// <summary>
		/// The conditional rules match RequiredIf, and then the ValidNumber check runs.
		/// </summary>
		public ValidNumberIfAttribute()
			: this(null)
		{
		}

		/// <param name="conditionProperty"> A boolean property that indicates whether the property with this attribute is validated.</param>
		public ValidNumberIfAttribute(string? conditionProperty)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = true;
		}

		/// <param name="conditionProperty"> A property indicates whether the property with this attribute is validated.</param>
		/// <param name="conditionValue"> The value of the conditionProperty that must apply for this property to be validated.</param>
		public ValidNumberIfAttribute(string? conditionProperty, object? conditionValue)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = conditionValue;
		}

		public ValidNumberIfAttribute(string? conditionProperty, object? conditionValue, bool useContextInstance, object key)
			: base(useContextInstance, key)
		{
			ConditionProperty = conditionProperty;
			ConditionValue = conditionValue;
		}

		public object? ConditionValue { get; set; }

		/// <summary>
		/// A boolean property that indicates whether the property with this attribute is validated.
		/// </summary>
		public string? ConditionProperty { get; set; }

		/// <summary>
		/// Messages are looked up under ValidNumberAttribute, so both attributes share one set of
		/// texts.
		/// </summary>
		protected override Type GetLocalizationType()
		{
			return typeof(ValidNumberAttribute);
		}

		protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
		{
			if (ConditionProperty != null)
			{
				// get the value of condition property to test this validation execution
				if (!Equals(TypeDescriptor.GetProperties(validationContext.ObjectInstance)[ConditionProperty]?.GetValue(validationContext.ObjectInstance), ConditionValue))
				{
					return ValidationResult.Success;
				}
			}
			return base.IsValid(value, validationContext);
		}
	}
}
