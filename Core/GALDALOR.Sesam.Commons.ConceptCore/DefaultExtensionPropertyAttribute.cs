using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Indicates that we, for a given concept, want to apply a default extension for
    /// some of its associated filepath properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultExtensionPropertyAttribute : Attribute
    {
        public DefaultExtensionPropertyAttribute(string propertyName)
        {
            // Name of a property giving the default extension for the marked file path property.
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; set; }
    }
}
