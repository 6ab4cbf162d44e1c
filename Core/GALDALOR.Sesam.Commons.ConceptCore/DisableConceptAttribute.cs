using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Attribute to disable a concept. Use this attribute if inheritance is needed
    /// but concepts should not be built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisableConceptAttribute : Attribute
    {
        /// <summary>
        /// Marks a class used only as a base so that no concept is built from it.
        /// </summary>
        public DisableConceptAttribute()
        {
        }
    }
}
