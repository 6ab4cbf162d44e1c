using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Marker with no AttributeUsage, so any target is allowed.
/// </summary>
public class IgnoreInDataSourceAttribute : Attribute
{
	// Has no content
}
