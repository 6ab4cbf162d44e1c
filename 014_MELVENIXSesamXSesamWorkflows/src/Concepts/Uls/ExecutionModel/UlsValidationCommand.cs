/*
 * The command joins the input file name to WorkingDirectory and hands a private context record to
 * a nested task. The task returns silently when the context has the wrong type, the file is
 * missing or the JSON is null. SIMA parameter validation runs only when Morison loads are
 * included.
 */
using System;
using System.IO;
using System.Text.Json;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel;

/// <summary>
/// Pre-flight validation command that deserializes the UlsAnalysisSpecification from the
/// input file and runs provider-level validation.
/// Validation errors are reported on the scope and rethrown from the task.
/// </summary>
public class UlsValidationCommand : WorkerCommand
{
    private readonly string _inputFileName;
    private readonly bool _includeMorisonLoads;

    /// <summary>
    /// Accepts NaN and Infinity written as named literals, and skips JSON members that have no
    /// matching property instead of failing on them.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
        UnmappedMemberHandling = System.Text.Json.Serialization.JsonUnmappedMemberHandling.Skip,
    };

    public UlsValidationCommand(string inputFileName, bool includeMorisonLoads)
    {
        _inputFileName = inputFileName;
        _includeMorisonLoads = includeMorisonLoads;
    }

    public override IExecutableTask GetExecutableTask() => new UlsValidationTask();

    public override object GetTaskInput(object parentInput = null)
    {
        return new UlsValidationContext(
            Path.Combine(WorkingDirectory, _inputFileName),
            _includeMorisonLoads);
    }

    public override object GetTaskResult(object executionContext = null) => null;

    private record UlsValidationContext(string SpecificationFilePath, bool IncludeMorisonLoads);

    private class UlsValidationTask : IExecutableTask
    {
        public void Execute(IScope scope, object context)
        {
            if (context is not UlsValidationContext typedContext)
            {
                // Any other context type is not validated.
                return;
            }

            if (!File.Exists(typedContext.SpecificationFilePath))
            {
                // A missing specification file is treated as nothing to validate, not as an error.
                return;
            }

            try
            {
                var json = File.ReadAllText(typedContext.SpecificationFilePath);
                var spec = JsonSerializer.Deserialize<UlsAnalysisSpecification>(json, JsonOptions);
                if (spec == null)
                {
                    return;
                }

                // Without Morison loads the deserialization is the only check; a parse failure
                // still reaches the catch below.
                if (typedContext.IncludeMorisonLoads)
                {
                    AnalysisProviderHelper.ValidateSimaParameters(spec);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.Message);

                // The scope is marked as failed with the exception message and updated before the
                // exception is rethrown.
                scope.State = TaskProgressEventType.Error;
                scope.Status = ex.Message;
                scope.Update();

                throw;
            }
        }
    }
}
