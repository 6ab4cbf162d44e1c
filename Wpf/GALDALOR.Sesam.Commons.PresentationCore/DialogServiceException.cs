/*
 * Signals that a dialog view could not be located or created; the inner exception is optional.
 */
using System;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public class DialogServiceException : Exception
    {
        public DialogServiceException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
