/*
 * Property markers that DataSourceExtensions reads to decide which numeric fields belong on the X
 * and Y axes.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XAxisDataFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class YAxisDataFieldAttribute : Attribute
    {
    }
}
