using MELVENIX.Sesam.Core.Workflow.Sestra.Listeners;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Jnl
{
    /// <summary>
    /// Command validator.
    /// </summary>
    public interface ICommandValidator
    {
        /// <summary>
        /// Validate the commands.
        /// </summary>
        /// <param name="commands">Commands.</param>
        /// <returns>Validation result.</returns>
        CommandsValidationResult ValidateCommands(IEnumerable<IExecutionAction> commands);
    }
}
