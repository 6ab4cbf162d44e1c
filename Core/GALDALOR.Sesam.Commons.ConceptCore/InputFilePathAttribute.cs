/*
 * Property attribute storing a default extension and a filter string. Constructors that omit
 * either leave it null, and both stay settable.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class InputFilePathAttribute : Attribute
{
	public InputFilePathAttribute(string defaultExtension, string filter)
	{
		DefaultExtension = defaultExtension;
		Filter = filter;
	}

	public InputFilePathAttribute(string defaultExtension)
	{
		DefaultExtension = defaultExtension;
	}
	
	public InputFilePathAttribute()
	{
	}

	public string DefaultExtension { get; set; }

	public string Filter { get; set; }
}
