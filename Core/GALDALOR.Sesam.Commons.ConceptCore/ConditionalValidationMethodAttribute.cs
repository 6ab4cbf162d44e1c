/*
 * Runs the named validation method only when the validated property's EnableBy condition holds. It
 * reads the EnableByAttribute on the member, looks up the condition property on the object's type
 * and compares its current value. When the condition fails, validation is skipped with Success;
 * otherwise the check goes on to the base ValidationMethodAttribute.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Attribute class for conditional validation methods, which will only be performed
    /// if a specific condition is satisfied. The condition is that the bool property set
    /// via the <see cref="EnableByAttribute" /> attribute is not set to false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConditionalValidationMethodAttribute : ValidationMethodAttribute
    {
        public ConditionalValidationMethodAttribute(string methodName) : base(methodName)
        {
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null MemberName becomes an empty name that matches no property, so validation then
            // runs unconditionally; only public properties are searched here.
            var enableByAttribute = validationContext.ObjectType.GetProperty(validationContext.MemberName ?? string.Empty)?.GetCustomAttributes(typeof(EnableByAttribute), false).FirstOrDefault() as EnableByAttribute;
            if (enableByAttribute == null)
            {
                return base.IsValid(value, validationContext);
            }
            
            // The condition property may be non-public, and a name that is not found throws
            // instead of enabling validation.
            PropertyInfo conditionProperty = validationContext.ObjectType.GetProperty(enableByAttribute.PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (conditionProperty == null)
            {
                throw new InvalidOperationException($"Enable property not found: {validationContext.ObjectType}.{enableByAttribute.PropertyName}");
            }

            object conditionValue = conditionProperty.GetValue(validationContext.ObjectInstance);
            // Without an expected value the condition acts as a bool flag: only an explicit false
            // disables, so a null or true value still validates.
            if (enableByAttribute.PropertyValue == null)
            {
                if (conditionValue != null && conditionValue.Equals(false))
                {
                    return ValidationResult.Success;
                }
            }
            else
            {
                // With an expected value, validation is skipped when the current value differs,
                // and a null current value still validates. Example: EnableBy("Mode", 2) with Mode
                // = 3 returns Success, and since boxed Equals compares types, a long 2 never
                // matches an int 2.
                if (conditionValue != null && !conditionValue.Equals(enableByAttribute.PropertyValue))
                {
                    return ValidationResult.Success;
                }
            }
            return base.IsValid(value, validationContext);
        }
    }
}
