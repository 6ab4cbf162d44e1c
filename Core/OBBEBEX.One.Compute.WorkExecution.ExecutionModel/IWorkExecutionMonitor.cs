using System;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.Scheduling;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Provides status and context semantics for monitoring work being observed.
	/// </summary>
	public interface IWorkExecutionMonitor
	{

		event EventHandler<ExecutableWorkEventArgs> WorkEvent;
		/// <summary>
		/// The task never faults from work errors; a failed run completes with null.
		/// </summary>
		Task<object> ExecutionResult { get; }
		/// <summary>
		/// Read from the root context, so it is null until the root completes.
		/// </summary>
		object Result { get; }
		string Message { get; }
		double Progress { get; }
		WorkStatus Status { get; }
		CancellationToken CancellationToken { get; }
		Exception Exception { get; }

	}
}
