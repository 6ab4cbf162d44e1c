/*
 * Wraps one accumulation input as a workflow worker command whose task computes accumulated
 * results. The command hands the stored input to its private task. When the task runs, it calls
 * FloatingResultsProvider and keeps the returned tuple, which GetTaskResult then reads back. The
 * exported factory creates one command for each input.
 */
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.Results.Floating.Accumulation;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace MELVENIX.Sesam.Results.AccumulationCommands.ExecutionModel;

public class FloatingAccumulatedResultsCommand : WorkerCommand
{
    private readonly IResultsAccumulationInput<ILoadCase> flsAccumulationInputs;
    private readonly FloatingAccumulatedResultsTask floatingAccumulatedResultsTask;

    public FloatingAccumulatedResultsCommand(IResultsAccumulationInput<ILoadCase> flsAccumulationInputs)
    {
        this.flsAccumulationInputs = flsAccumulationInputs;
        // One task per command, so the result it stores is the one GetTaskResult later returns.
        floatingAccumulatedResultsTask = new FloatingAccumulatedResultsTask();
    }

    public override IExecutableTask GetExecutableTask() => floatingAccumulatedResultsTask;

    /// <summary>
    /// parentInput is ignored; the task always receives the input given at construction.
    /// </summary>
    public override object GetTaskInput(object parentInput = null) => flsAccumulationInputs;

    /// <summary>
    /// Before the task has run, this returns the default tuple with both lists null.
    /// </summary>
    public override object GetTaskResult(object executionContext = null) => floatingAccumulatedResultsTask.GetResult();

    private class FloatingAccumulatedResultsTask :
        ExecutableTaskBase<IResultsAccumulationInput<ILoadCase>>
    {
        private (List<IAccumulatedResults<ILoadCase>>, List<string>) result;
        public (List<IAccumulatedResults<ILoadCase>>, List<string>) GetResult() => result;

        protected override void ExecuteTask(IScope scope, IResultsAccumulationInput<ILoadCase> flsAccumulationInputs)
        {
            FloatingResultsProvider fatigueResultsProvider = new FloatingResultsProvider();
            // ExecuteTask is synchronous, so the async provider call is blocked on;
            // GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException.
            result = fatigueResultsProvider.GetAccumulatedResultsAsync(flsAccumulationInputs).GetAwaiter().GetResult();
        }
    }
}

[Export(typeof(IFloatingAccumulatedResultsCommandFactory))]
public class FloatingAccumulatedResultsCommandFactory : IFloatingAccumulatedResultsCommandFactory
{
    public IExecutableCommand CreateFloatingAccumulatedResultsCommand(IResultsAccumulationInput<ILoadCase> flsAccumulationInputs) =>
        new FloatingAccumulatedResultsCommand(flsAccumulationInputs);
}
