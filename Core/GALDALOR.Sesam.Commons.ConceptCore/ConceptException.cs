/*
 * Exception for concept errors whose message is either given directly or built by the source's
 * FormatLocalizedString from a key and arguments; the constructor without an inner exception
 * passes null.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class ConceptException : Exception
	{
		public ConceptException(string message, Exception? innerException = null)
			: base(message, innerException)
		{
		}

		public ConceptException(ILocalizable source, Exception? innerException, object key, params object?[] args)
			: base(source.FormatLocalizedString(key, args), innerException)
		{
		}

		public ConceptException(ILocalizable source, object key, params object?[] args)
			: this(source, null, key, args)
		{
		}
	}
}
