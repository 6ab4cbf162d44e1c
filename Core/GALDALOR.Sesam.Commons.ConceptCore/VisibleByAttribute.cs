/*
 * Ties a property's visibility to another property, given by name, and the value that property
 * must have; with only a name, that value is true.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class VisibleByAttribute : Attribute
	{
		public VisibleByAttribute(string propertyName)
		{
			PropertyName = propertyName;
			PropertyValue = true;
		}

		public VisibleByAttribute(string propertyName, object propertyValue)
		{
			PropertyName = propertyName;
			PropertyValue = propertyValue;
		}

		public string PropertyName { get; set; }

		public object PropertyValue { get; set; }
	}
}
