/*
 * Marker for classes; it holds no data, so only its presence counts.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ReferencableConceptAttribute : Attribute
	{
		public ReferencableConceptAttribute()
		{
		}
	}
}
