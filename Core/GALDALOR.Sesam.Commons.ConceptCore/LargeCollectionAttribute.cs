/*
 * Property marker with no data; only its presence is meaningful.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class LargeCollectionAttribute : Attribute
{
	// Has no content
}
