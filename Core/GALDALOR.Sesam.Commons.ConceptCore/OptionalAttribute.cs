/*
 * Property attribute that may carry another property's name; the parameterless constructor leaves
 * it null.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class OptionalAttribute : Attribute
	{
		public OptionalAttribute()
		{
		}

		public OptionalAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; set; }
	}
}
