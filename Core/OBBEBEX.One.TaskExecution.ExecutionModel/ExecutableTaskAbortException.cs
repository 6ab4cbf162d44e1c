/*
 * An exception type that adds no members; only its type distinguishes it.
 */
using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class ExecutableTaskAbortException : Exception
    {
    }
}
