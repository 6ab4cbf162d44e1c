/*
 * Attaches a numeric Minimum and Maximum to a property; the values are stored as given, without
 * any check.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SlidableAttribute : Attribute
	{
		public SlidableAttribute(double minimum, double maximum)
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		public double Minimum { get; set; }

		public double Maximum { get; set; }
	}
}
