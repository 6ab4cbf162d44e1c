/*
 * Binding target holding the default minimum log level read from configuration.
 */
namespace MELVENIX.Sesam.Core.Workflow.Network.Logging;

public class LogLevel
{
    public Microsoft.Extensions.Logging.LogLevel Default { get; set; }
}
