/*
 * Shared constants: the service XML namespace and the request origin header name.
 */
namespace OBBEBEX.One.TaskExecution
{
    public static class TaskExecutionServiceInformation
    {
        public const string XMLNamespace = "http://taskexecution.example/One/TaskExecution";
        public const string RequestOriginHeader = "RequestOrigin";

    }
}
