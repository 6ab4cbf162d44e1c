/*
 * Binding target for the configuration's Logging section, holding an optional level block.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network.Logging;

public class Logging
{
    public LogLevel? LogLevel { get; set; }
}
