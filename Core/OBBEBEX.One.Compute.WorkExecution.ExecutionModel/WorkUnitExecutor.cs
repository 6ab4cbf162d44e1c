using System;
using MELVENIX.One.Compute.Core.FlowModel;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Work flow model extension
	/// Used to make a WorkUnit into an executable unit by asking it to produce an executable work item from it
	/// </summary>
	public class WorkUnitExecutor : ExecutableWorkBase
	{
		private readonly IComputationalWork computationalWork;

		public WorkUnitExecutor(WorkUnit workUnit, IExecutableWorkBuilder workBuilder)
		{
			// The executable work is asked for with a null argument, once, at construction.
			var work = workUnit.GetExecutableWork(null);

			if (!workBuilder.CanBuild(work))
			{
				// Construction throws when the produced work cannot be built.
				throw new InvalidOperationException($"Unable to build work from {work.GetType()}");
			}

			computationalWork = workBuilder.BuildExecutableWork(work);
		}

		public override bool CanExecute()
		{
			return computationalWork != null;
		}

		protected override object Process(object input, IExecutionContext executionContext)
		{
			// The inner work runs in this executor's own context, so both update the same context.
			return computationalWork?.Execute(input, executionContext);
		}
	}
}
