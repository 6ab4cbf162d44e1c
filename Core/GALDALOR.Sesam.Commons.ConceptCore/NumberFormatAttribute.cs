/*
 * Property marker with no members; only its presence carries information.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class NumberFormatAttribute : Attribute
	{
	}
}
