/*
 * Attaches a ParentReference string to a property; the attribute only stores it for other code to
 * read.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ValidParentAttribute : Attribute
	{
		public ValidParentAttribute(string parentReference)
		{
			ParentReference = parentReference;
		}

		public string? ParentReference { get; set; }
	}
}
