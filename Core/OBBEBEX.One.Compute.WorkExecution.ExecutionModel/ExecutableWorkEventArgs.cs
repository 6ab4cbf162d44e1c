/*
 * Carries a snapshot of one work event: the context that raised it, the status and progress it
 * reports, and an optional message, exception and source.
 */
using System;
using MELVENIX.One.Compute.Core.Scheduling;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Event args for ExecutableWork events
	/// </summary>
	public class ExecutableWorkEventArgs : EventArgs
	{
		private ExecutableWorkEventArgs()
		{
			//We don't want this to be constructed outside
		}

		public IExecutionContext Context { get; private set; }

		public WorkStatus WorkStatus { get; private set; }

		public double Progress { get; private set; }

		public string Message { get; private set; }

		public Exception Exception { get; private set; }

		public object Source { get; private set; }

		/// <summary>
		/// Only code in this assembly can create instances, through this factory, and the private
		/// setters keep every value fixed once the object initializer has run.
		/// </summary>
		internal static ExecutableWorkEventArgs CreateExecutableWorkEvent(IExecutionContext context, WorkStatus workStatus, double progress,
			string message = null, Exception exception = null, object source = null)
		{
			return new ExecutableWorkEventArgs
			{
				Context = context,
				WorkStatus = workStatus,
				Progress = progress,
				Message = message,
				Exception = exception,
				Source = source
			};
		}
	}
}
