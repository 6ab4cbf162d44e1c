using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	// Has no content
	[AttributeUsage(AttributeTargets.Property)]
	public class MultipleSelectionAttribute : Attribute
	{
	}
}
