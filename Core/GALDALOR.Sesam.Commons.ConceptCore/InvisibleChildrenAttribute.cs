using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Marks a PosBase_Op with all of its Child attributes that they should not be shown and should not be a child.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class InvisibleChildrenAttribute : Attribute
	{
		/// <summary>
		/// Marker with no members; unlike InvisibleChild it covers all of a class's children.
		/// </summary>
		public InvisibleChildrenAttribute()
		{
		}
	}
}
