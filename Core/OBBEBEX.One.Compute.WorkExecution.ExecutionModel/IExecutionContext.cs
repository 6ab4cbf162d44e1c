using System;
using System.Threading;
using MELVENIX.One.Compute.Core.Scheduling;
namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Provides context for ExecutableWork items
	/// Tracks progress, variables, status etc.
	/// </summary>
	public interface IExecutionContext : IVariableContainer
	{
		/// <summary>
		/// Event that can be observed for ExecutableWork events
		/// </summary>
		event EventHandler<ExecutableWorkEventArgs> WorkEvent;

		/// <summary>
		/// The result from running the work performed in this context
		/// </summary>
		object Result { get; }
		string Message { get; }
		double Progress { get; }
		WorkStatus Status { get; }
		CancellationToken CancellationToken { get; }
		Exception Exception { get; }

		/// <summary>
		/// Any call sets the status to InProgress.
		/// </summary>
		void UpdateProgress(double progress, string message = null);

		/// <summary>
		/// Sets progress to 1 and keeps the exception for the monitor.
		/// </summary>
		void Fail(string message, Exception e = null);

		void Abort(string message = null);

		void Complete(object result, string message = null);

		/// <summary>
		/// The new context inherits variables by lookup and shares the cancellation token.
		/// </summary>
		IExecutionContext Derive(IComputationalWork work);
	}
}
