/*
 * Exposes a submitted work's task and its root context's state through one object, and re-raises
 * the root context's work events to its own subscribers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.Scheduling;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Wrapper for the root instance of <see cref="IExecutionContext"/> monitoring type work serviced by this service.
	/// </summary>
	/// <remarks>
	/// Implements pass-through behavior for &lt;see cref="IExecutionContext"/> members
	/// </remarks>
	public class WorkExecutionMonitor : IWorkExecutionMonitor, IDisposable
	{
		public WorkExecutionMonitor(Task<object> executionTask, IExecutionContext rootExecutionContext)
		{
			ExecutionResult = executionTask;
			RootExecutionContext = rootExecutionContext;

			// Only the root context is observed, so child progress reaches subscribers as the
			// root's own averaged updates.
			RootExecutionContext.WorkEvent += OnWorkEvent;
		}

		public event EventHandler<ExecutableWorkEventArgs> WorkEvent;

		public Task<object> ExecutionResult { get; }
		public object Result => RootExecutionContext.Result;
		public string Message => RootExecutionContext.Message;
		public double Progress => RootExecutionContext.Progress;
		public WorkStatus Status => RootExecutionContext.Status;
		public CancellationToken CancellationToken => RootExecutionContext.CancellationToken;
		public Exception Exception => RootExecutionContext.Exception;
		public IExecutionContext RootExecutionContext { get; }

		/// <summary>
		/// Disposing, which is available only through IDisposable, detaches the handler so the
		/// context no longer references this monitor.
		/// </summary>
		void IDisposable.Dispose()
		{
			RootExecutionContext.WorkEvent -= OnWorkEvent;
		}

		/// <summary>
		/// The original sender, the context that raised the event, is passed on unchanged.
		/// </summary>
		private void OnWorkEvent(object sender, ExecutableWorkEventArgs e)
		{
			WorkEvent?.Invoke(sender, e);
		}
	}
}
