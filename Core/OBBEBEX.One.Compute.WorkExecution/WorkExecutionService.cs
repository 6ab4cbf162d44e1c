using System;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.FlowModel;
using OBBEBEX.One.Compute.WorkExecution.ExecutionModel;
namespace OBBEBEX.One.Compute.WorkExecution
{
	/// <summary>
	/// Provides work execution services for services implementing the <see cref="IComputationalWorkExecutionService"/>interface
	/// For any service that want to implement this all they have to do is to implement the IComputationalWorkExecutionService
	/// This means that any service that have a supporting service derived from WorkExecutionService, also have full support for execution work items
	/// </summary>
	public class WorkExecutionService : IComputationalWorkExecutionService
	{
		private readonly IExecutableWorkBuilder workBuilder;

		/// <summary>
		/// When no builder is given, the shared default builder is used, which has an empty builder
		/// chain.
		/// </summary>
		public WorkExecutionService(IExecutableWorkBuilder workBuilder = null)
		{
			this.workBuilder = workBuilder ?? WorkBuilder.DefaultWorkBuilder;
		}

		public IWorkExecutionMonitor SubmitWork(WorkItem work, object input, IExecutionContext rootExecutionContext = null)
		{
			// The check runs before anything is built, so an unbuildable item throws here rather
			// than inside the returned task.
			if (!workBuilder.CanBuild(work))
			{
				throw new InvalidOperationException($"Unable to build executable work from WorkItem {work.Id} of type {work.GetType()}.");
			}

			var executableWork = workBuilder.BuildExecutableWork(work);

			if (rootExecutionContext == null)
			{
				// A root context is made only when the caller supplies none; a supplied context is
				// used as is and is not derived.
				rootExecutionContext = WorkExecutionContext.CreateRootContext(executableWork);
			}

			var workExecutionMonitor = new WorkExecutionMonitor(ExecuteWorkAsync(executableWork, input, rootExecutionContext), rootExecutionContext);

			return workExecutionMonitor;
		}


		private static async Task<object> ExecuteWorkAsync(IComputationalWork work, object input, IExecutionContext context)
		{
			// Awaiting a completed task does not yield, so Execute runs synchronously on the
			// caller's thread before SubmitWork returns.
			await Task.CompletedTask;

			try
			{
				// Any exception becomes a null result; the failure is then visible only through
				// the context's Status and Exception.
				return work.Execute(input, context);
			}
			catch
			{
				return null;
			}
		}
	}
}
