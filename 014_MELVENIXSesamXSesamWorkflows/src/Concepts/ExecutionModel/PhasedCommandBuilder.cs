/*
 * Concatenates three command phases in a fixed order: input generation, copying to DLC folders,
 * then concept execution. Any phase whose flag in ConceptCommandExecutionOptions is false is left
 * out, so with every flag off the result is empty.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public static class PhasedCommandBuilder
{
    public static IExecutableCommand[] Build(
        IExecutableCommand[] generateInputFileCommands,
        IExecutableCommand[] copyToDlcCommands,
        IExecutableCommand[] executeConceptCommands,
        ConceptCommandExecutionOptions options)
    {
        var commands = new List<IExecutableCommand>();

        if (options.GenerateInputFiles)
        {
            commands.AddRange(generateInputFileCommands);
        }

        if (options.CopyInputFilesToDlcFolders)
        {
            commands.AddRange(copyToDlcCommands);
        }

        if (options.ExecuteConcept)
        {
            commands.AddRange(executeConceptCommands);
        }

        return [.. commands];
    }
}
