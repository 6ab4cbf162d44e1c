using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
using MELVENIX.SesamX.SesamWorkflows.Enums;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel;

/// <summary>
/// Configuration for FLS (Fatigue Limit State) models containing all parameters
/// needed for precompute processing and analysis execution.
/// </summary>
/// <param name="ModelFile">Path to the FLS model file</param>
/// <param name="SuperElementNumber">Super element number for analysis</param>
/// <param name="PrecomputeOutputPath">Output path for precompute processing</param>
/// <param name="PrecomputeOutputType">Type of precompute output</param>
/// <param name="WorkspacePath">Workspace path for analysis execution</param>
/// <param name="OutputStruFolder">Output structure folder path</param>
/// <param name="CoupledAnalysisType">Type of coupled analysis to perform</param>
/// <param name="UseBinFilesForReconstruction">Whether to use binary files for response reconstruction</param>
/// <param name="IncludeMorisonLoads">Indicates whether to add/ use precomputed morison loads</param>
public record FlsModelConfiguration(
    string ModelFile,
    int SuperElementNumber,
    string PrecomputeOutputPath,
    OutputType PrecomputeOutputType,
    string WorkspacePath,
    string OutputStruFolder,
    CoupledAnalysisType CoupledAnalysisType,
    bool UseBinFilesForReconstruction,
    bool IncludeMorisonLoads);

/// <summary>
/// Command for validation of Sestra model specification before execution.
/// </summary>
public class FlsValidationCommand(string inputFileName, bool includeMorisonLoads) : WorkerCommand
{
	public override IExecutableTask GetExecutableTask()
	{
		return new FlsValidationTask();
	}

	public override object? GetTaskInput(object? parentInput = null)
	{
		// The specification path is resolved against the command's working directory at the time
		// the input is built, so WorkingDirectory must be set before this is called.
		return new FlsValidationContext(Path.Combine(WorkingDirectory, inputFileName), includeMorisonLoads);
	}

	public override object? GetTaskResult(object? executionContext = null)
	{
		return null;
	}

	/// <summary>
	/// Named literals such as NaN and Infinity are accepted in numeric fields, and JSON members
	/// with no matching property are ignored instead of failing deserialization.
	/// </summary>
	private static readonly JsonSerializerOptions JsonOptions = new()
	{
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip
	};

	private record FlsValidationContext(string SpecificationFilePath, bool IncludeMorisonLoads);

	private class FlsValidationTask : IExecutableTask
	{
		public void Execute(IScope scope, object? context)
		{
			// A context of any other type is ignored without error, so the workflow continues.
			if (context is not FlsValidationContext validationContext)
			{
				return;
			}

			// A missing specification file is not treated as invalid; validation is skipped and
			// the workflow continues.
			if (!File.Exists(validationContext.SpecificationFilePath))
			{
				return;
			}

			try
			{
				var specification = JsonSerializer.Deserialize<MELVENIX.Sesam.Core.Messages.FatigueAnalysisSpecification>(File.ReadAllText(validationContext.SpecificationFilePath), JsonOptions);
				// A JSON "null" document deserializes to null and is likewise accepted without
				// checks.
				if (specification == null)
				{
					return;
				}

				// At least one of the hot spot or screening model files must be set; empty strings
				// count as unset.
				if (string.IsNullOrEmpty(specification.HotSpotModelFile) && string.IsNullOrEmpty(specification.ScreeningModelFile))
				{
					throw new ArgumentException("Capacity model file needs to provided.");
				}

				// Validate Sima parameters if Morison loads are included
				if (validationContext.IncludeMorisonLoads)
				{
					AnalysisProviderHelper.ValidateSimaParameters(specification);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including malformed JSON, is reported on the scope as an error with
				// the exception message before being rethrown.
				Trace.TraceError(ex.Message);
				scope.State = TaskProgressEventType.Error;
				scope.Status = ex.Message;
				scope.Update();

				// Re-throw exception to stop the workflow execution
				throw;
			}
		}
	}
}
