/*
 * Exception for rule failures, carrying a message and optional inner exception.
 */
using System;

namespace MELVENIX.Sesam.CodeCheck.Core.Exceptions
{
    public class RuleException(string message, Exception? innerException = null) : Exception(message, innerException)
    {
    }
}
