/*
 * Names the condition property that ConditionalValidationMethodAttribute reads, optionally with
 * the value that property must hold to enable validation.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
    using System;

    /// <summary> Use enable property by setting this attribute.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnableByAttribute : Attribute
    {
        public EnableByAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
            // A null PropertyValue selects the bool mode, where only false disables validation.
            this.PropertyValue = null;
        }

        public EnableByAttribute(string propertyName, object propertyValue)
        {
            this.PropertyName = propertyName;
            this.PropertyValue = propertyValue;
        }

        public string PropertyName { get; set; }

        public object PropertyValue { get; set; }
    }
}
