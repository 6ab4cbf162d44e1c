using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Results.Floating.Accumulation;

namespace MELVENIX.Sesam.Results.AccumulationCommands.ExecutionModel;

/// <summary>
/// Factory to create the accumulation of the FLS results command
/// </summary>
public interface IFloatingAccumulatedResultsCommandFactory
{
    /// <summary>
    /// Returns a command that is not yet run; its execution is left to the IExecutableCommand
    /// caller.
    /// </summary>
    IExecutableCommand CreateFloatingAccumulatedResultsCommand(IResultsAccumulationInput<ILoadCase> flsAccumulationInputs);
}
