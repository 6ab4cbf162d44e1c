using System;
using System.ComponentModel.DataAnnotations;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Indicate that a string property should be validated like a directory path string
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DirectoryPathAttribute : Attribute
    {
        /// <summary>
        /// A marker only; validation is done by code that looks for this attribute.
        /// </summary>
        public DirectoryPathAttribute()
        {
        }
    }
}
