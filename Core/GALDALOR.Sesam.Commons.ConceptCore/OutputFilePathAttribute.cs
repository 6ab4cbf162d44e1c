/*
 * Holds the same default extension and filter data as InputFilePathAttribute, and a lookup for
 * that base attribute type also matches this one.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class OutputFilePathAttribute : InputFilePathAttribute
{
    public OutputFilePathAttribute(string defaultExtension, string filter) : base(defaultExtension, filter)
    {
    }

    public OutputFilePathAttribute(string defaultExtension) : base(defaultExtension)
    {
    }

    public OutputFilePathAttribute()
    {
        
    }
}
