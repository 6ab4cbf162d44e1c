/*
 * Class marker with no data; only its presence is meaningful.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Class)]
public class HideFromAddConceptContextMenu : Attribute
{
	public HideFromAddConceptContextMenu()
	{
	}
}
