/*
 * Defines an exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class ApplicationCoreException : Exception
    {
        public ApplicationCoreException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
