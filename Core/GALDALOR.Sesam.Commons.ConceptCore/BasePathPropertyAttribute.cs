using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Attribute to use on string properties, which declares a reference to another property that is a base path
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BasePathPropertyAttribute : Attribute
    {
        public BasePathPropertyAttribute(string basePathPropertyName)
        {
            // Name of another property on the same type holding the base directory that this path
            // is related to.
            BasePathPropertyName = basePathPropertyName;
        }

        public string BasePathPropertyName { get; set; }
    }
}
