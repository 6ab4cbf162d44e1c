/*
 * Event data carrying a single status string, fixed at construction.
 */
using System;

namespace MELVENIX.Sesam.Wind.StructureCompute;

public class LogStatusUpdateEventArgs(string status) : EventArgs
{
    public string Status { get; } = status;
}
