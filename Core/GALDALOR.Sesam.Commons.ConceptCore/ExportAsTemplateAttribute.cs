/*
 * Class marker with no members; its presence is its only information.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ExportAsTemplateAttribute : Attribute
	{
	}
}
