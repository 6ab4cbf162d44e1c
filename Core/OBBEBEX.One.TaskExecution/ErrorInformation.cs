/*
 * Carries an exception's message, source and stack trace as data-contract members, so they can
 * cross a serialization boundary. The live Exception object stays behind.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace OBBEBEX.One.TaskExecution
{
    [DataContract]
    public class ErrorInformation
    {
        [DataMember] public string Message;
        [DataMember] public string Source;
        [DataMember] public string StackTrace;
        // Temp object not transferred
        public Exception Exception;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ErrorInformation()
        {
        }
    }
}
