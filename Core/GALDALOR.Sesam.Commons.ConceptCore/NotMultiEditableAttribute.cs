/*
 * Property marker without members; only its presence carries meaning.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class NotMultiEditableAttribute : Attribute
{
	// Has no content
}
