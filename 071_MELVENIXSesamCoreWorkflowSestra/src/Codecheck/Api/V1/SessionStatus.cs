/*
 * Enumerates session statuses as a protobuf enum; each OriginalName attribute records the wire
 * name, and zero is the unspecified value.
 */
using Google.Protobuf.Reflection;

namespace Codecheck.Api.V1
{
    public enum SessionStatus
    {
        [OriginalName("SESSION_STATUS_UNSPECIFIED")] Unspecified = 0,
        [OriginalName("SESSION_STATUS_RECEIVING")] Receiving = 1,
        [OriginalName("SESSION_STATUS_QUEUED")] Queued = 2,
        [OriginalName("SESSION_STATUS_RUNNING")] Running = 3,
        [OriginalName("SESSION_STATUS_DONE")] Done = 4,
        [OriginalName("SESSION_STATUS_ERROR")] Error = 5,
    }
}
