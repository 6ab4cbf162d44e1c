using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using MELVENIX.SesamX.SesamWorkflows.Constants;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

/// <summary>
/// Represents the context that will be executed by <see cref="CustomAnalysisTask" />
/// </summary>
public class CustomAnalysisContext
{
	/// <summary>
	/// Gets or sets a <see cref="IWorkspace" /> instance provided to execute the analysis in.
	/// </summary>
	public required IWorkspace Workspace { get; set; }

	/// <summary>
	/// Gets or sets all the key-value pairs of parameters with values that can be used by the analysis script
	/// </summary>
	public required Dictionary<string, object> Parameters { get; set; }

	/// <summary>
	/// Gets or sets the path to the script that will be run when analysis is executed
	/// </summary>
	public required string Script { get; set; }

	/// <summary>
	/// The output results as key-value pairs that is written when the script is done executing
	/// </summary>
	public Dictionary<string, object> Results { get; set; }
	
	public string CurrentDLCDirectory { get; set; }
	
	public bool ExecutedInWorkflow { get; set; }

	/// <summary>
	/// Creates a new instance of <see cref="CustomAnalysisContext" />
	/// </summary>
	public CustomAnalysisContext()
	{
		Results = [];
	}
}

public class CustomAnalysisTask(IScriptingService scriptingService) : ExecutableTaskBase<CustomAnalysisContext>
{
	public string? ExecutionFailedMessage { get; set; }

	protected override void ExecuteTask(IScope scope, CustomAnalysisContext context)
	{
		var parameters = context.Parameters;
		var script = context.Script;

		if (string.IsNullOrEmpty(script))
		{
			return;
		}

        // We only need to assing working directory when the workflow is being run as a step in a larger workflow
        // otherwise, the command sets the workingdir parameter to the current workflow working directory
        if (!string.IsNullOrWhiteSpace(context.CurrentDLCDirectory) && context.ExecutedInWorkflow)
        {
            // CurrentDLCDirectory is bound only when the command received parameters from an
            // enclosing workflow and the directory is non-blank; otherwise the script sees no such
            // variable.
            scriptingService.BindVariable("CurrentDLCDirectory", context.CurrentDLCDirectory);
        }
        
		foreach (var ns in CommonNamespaces.Namespaces)
		{
			scriptingService.AddNamespace(ns);
		}

		scriptingService.BindVariable("__workspace__", context.Workspace);
		// The script writes its outputs into this same dictionary instance, so Results holds them
		// after execution.
		scriptingService.BindVariable("result", context.Results);

		// Parameters are exposed to the script as members of a dynamic object under the name
		// "dlc"; CurrentDLCDirectory is left out because it is bound separately above.
		dynamic expandoEnvelope = new ExpandoObject();
		var expando = (IDictionary<string, object>)expandoEnvelope;
		foreach (var kvp in parameters.Where(p => p.Key != "CurrentDLCDirectory"))
		{
			expando[kvp.Key] = kvp.Value;
		}

		scriptingService.BindWrappedVariable(
			"dlc",
			expandoEnvelope,
			"ExpandoWrapper"
		);

		try
		{
			scriptingService.@Execute(script);
		}
		catch (Exception ex)
		{
			scope.State = TaskProgressEventType.Error;
			// A configured ExecutionFailedMessage replaces the exception text in the status; the
			// exception itself is still rethrown.
			scope.Status = ExecutionFailedMessage ?? ex.Message;
			scope.Update();
			throw;
		}
	}
}

public class CustomAnalysisCommand : WorkerCommand
{
	private bool executedInWorkflow;
	public Dictionary<string, object>? Parameters { get; set; }

	public string? Script { get; set; }

	public string? ExecutionFailedMessage { get; set; }

	public IScriptingService? ScriptingService { get; set; }

	public IWorkspace? Workspace { get; set; }

	public override IExecutableTask GetExecutableTask()
	{
		// ScriptingService must be assigned before the task is created; it is passed on without a
		// null check.
		return new CustomAnalysisTask(ScriptingService!){ExecutionFailedMessage = ExecutionFailedMessage};
	}

	public override object? GetTaskInput(object? parentInput = null)
	{
		return new CustomAnalysisContext
		{
			Parameters = Parameters!,
			Script = Script!,
			Workspace = Workspace!,
			CurrentDLCDirectory = WorkingDirectory,
			ExecutedInWorkflow = executedInWorkflow
		};
	}

	public override object? GetTaskResult(object? executionContext = null)
	{
		return null;
	}

	/// <summary>
	/// Without a string WorkingDirectory parameter the command is not marked as run in a workflow
	/// and no parameters are copied.
	/// </summary>
	public override void AssignParameterValues(IParameterContext parameterContext)
	{
		if (!parameterContext.TryGetParameter("WorkingDirectory", out var workingDirValue))
			return;

		if (workingDirValue is not string workingDir)
			return;
		// An empty working directory keeps the existing WorkingDirectory but still marks the
		// command as run in a workflow.
		if (!string.IsNullOrEmpty(workingDir))
		{
			WorkingDirectory = workingDir;
			Parameters!["CurrentDLCDirectory"] = workingDir;
		}
		
		executedInWorkflow = true;
		// Every other parameter overwrites any entry of the same key; Parameters must be non-null
		// here.
		foreach (var key in parameterContext.Parameters.Where(p => p != "WorkingDirectory"))
		{
			if (parameterContext.TryGetParameter(key, out var val))
				Parameters![key] = val;
		}
	}
}
