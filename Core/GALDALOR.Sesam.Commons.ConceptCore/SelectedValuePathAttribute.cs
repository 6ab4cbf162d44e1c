/*
 * Attaches a Path string to a property; the attribute only stores it.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SelectedValuePathAttribute : Attribute
	{
		public SelectedValuePathAttribute(string path)
		{
			Path = path;
		}

		public string? Path { get; set; }
	}
}
