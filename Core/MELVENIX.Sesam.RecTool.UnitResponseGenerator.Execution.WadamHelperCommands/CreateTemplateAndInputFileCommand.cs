using System.Collections.Generic;
using System.IO;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Commons.SesamCommands;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution.WadamHelperCommands;

/// <summary>
/// Writes the solver input sestra.inp into the execution folder from the template of the input folder, its
/// placeholders #PREFIX#, #SUPERELEMENT# and #FORMATTED# (1 or 0) filled from the analysis.
/// </summary>
public class CreateTemplateAndInputFileCommand(UnitResponseExecutionContext context, string templatePath) : WorkerCommand
{
    public const string InputFileName = "sestra.inp";

    public override IExecutableTask GetExecutableTask() => new CreateInputFileTask(templatePath);

    public override object GetTaskInput(object parentInput = null) => context;

    private class CreateInputFileTask(string templatePath) : ExecutableTaskBase<UnitResponseExecutionContext>
    {
        protected override void ExecuteTask(IScope scope, UnitResponseExecutionContext context)
        {
            var parameters = new Dictionary<string, string>
            {
                ["PREFIX"] = context.Prefix,
                ["SUPERELEMENT"] = context.SuperElementNumber.ToString(),
                ["FORMATTED"] = context.Formatted ? "1" : "0",
            };
            File.WriteAllText(Path.Combine(context.ExecutionFolder, InputFileName), InputFile.FillTemplate(File.ReadAllText(templatePath), parameters));
        }
    }
}
