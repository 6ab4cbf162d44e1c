using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Logging
{
    /// <summary>
    /// Passes the errors of the command runner on to the unit response generator's logger.
    /// </summary>
    public class UnitResponseGeneratorLogger(ILogger logger) : OBBEBEX.One.TaskExecution.ExecutionModel.Core.ILogger
    {
        public void LogError(string message) => logger.LogError("{message}", message);
    }
}
