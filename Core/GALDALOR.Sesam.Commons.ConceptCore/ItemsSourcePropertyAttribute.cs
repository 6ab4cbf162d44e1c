/*
 * Attribute recording a property name given at construction; usable on any target.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class ItemsSourcePropertyAttribute : Attribute
	{
		public ItemsSourcePropertyAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; set; }
	}
}
