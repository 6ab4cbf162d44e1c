/*
 * An obsolete exception that derives from Exception, not System.FormatException; unqualified
 * FormatException inside this namespace binds to this type.
 */
using System;

namespace GALDALOR.Sesam.Commons.IO;

[Obsolete("Use System.FormatException instead.")]
public class FormatException : Exception
{
    public FormatException(string message, Exception innerException = null)
        : base(message, innerException)
    {
    }
}
