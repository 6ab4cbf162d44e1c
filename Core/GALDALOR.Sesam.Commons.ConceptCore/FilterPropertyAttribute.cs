/*
 * Property attribute that only records another property's name, given at construction and settable
 * afterwards.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class FilterPropertyAttribute : Attribute
	{
		public FilterPropertyAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; set; }
	}
}
