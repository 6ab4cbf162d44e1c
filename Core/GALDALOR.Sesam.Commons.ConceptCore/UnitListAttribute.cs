/*
 * Attaches a unit Type to a property; the attribute only stores it.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class UnitListAttribute : Attribute
	{
		public UnitListAttribute(Type unitType)
		{
			UnitType = unitType;
		}

		public Type? UnitType { get; set; }
	}
}
