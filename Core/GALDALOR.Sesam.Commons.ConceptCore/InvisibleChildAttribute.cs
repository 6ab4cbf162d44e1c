using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Marks a PosBase_Op with a Child-attribute that it should not be shown and should not be a child.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class InvisibleChildAttribute : Attribute
	{
		/// <summary>
		/// Marker with no members; applies to classes only.
		/// </summary>
		public InvisibleChildAttribute()
		{
		}
	}
}
