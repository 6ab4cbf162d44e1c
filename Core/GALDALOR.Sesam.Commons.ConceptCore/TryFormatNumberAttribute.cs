/*
 * Marker without AttributeUsage, so it may be placed on any target.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class TryFormatNumberAttribute : Attribute
	{
	}
}
