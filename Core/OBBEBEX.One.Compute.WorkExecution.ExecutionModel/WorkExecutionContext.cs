/*
 * Tracks status, progress, message, result and variables for one piece of executing work, with a
 * parent link that makes contexts form a tree. Derive creates child contexts, and each progress or
 * status change on a child is pushed up, where the parent recomputes its progress as the mean of
 * its children. Variable reads fall back to ancestors, while writes stay local.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MELVENIX.One.Compute.Core.Scheduling;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// WorkExecutionContext implementation
	/// </summary>
	public class WorkExecutionContext : IExecutionContext
	{
		/// <summary>
		/// A progress change smaller than this, with an unchanged message, raises no event: moving
		/// from 0.50 to 0.505 is ignored, while moving to 0.52 is not.
		/// </summary>
		private const double ProgressComparisonPrecision = 0.01;

		public event EventHandler<ExecutableWorkEventArgs> WorkEvent;

		public object Result { get; private set; }

		public IComputationalWork ExecutableWork { get; }
		public string Message { get; private set; }
		public double Progress { get; private set; }
		public WorkStatus Status { get; private set; }
		public CancellationToken CancellationToken { get; }
		public Exception Exception { get; private set; }

		private readonly WorkExecutionContext parentContext;
		private readonly Dictionary<string, object> variables = new Dictionary<string, object>();
		private readonly ConcurrentBag<WorkExecutionContext> derivedContexts;

		public WorkExecutionContext(WorkExecutionContext parentContext, IComputationalWork work, CancellationToken cancellationToken)
		{
			ExecutableWork = work;
			this.parentContext = parentContext;
			CancellationToken = cancellationToken;
			Status = WorkStatus.New;
			derivedContexts = new ConcurrentBag<WorkExecutionContext>();
		}

		public IEnumerable<Variable> Variables => variables.Select(kvp => new Variable(kvp.Key, kvp.Value));

		public object this[string variableName]
		{
			get
			{
				// A name missing here is looked up along the parent chain, and null comes back if
				// no context has it.
				if (!variables.TryGetValue(variableName, out var value))
				{
					return parentContext?[variableName];
				}

				return value;
			}
			// Setting writes only to this context, so a child can shadow a parent's value without
			// changing it.
			set => variables[variableName] = value;
		}
		public static IExecutionContext CreateRootContext(IComputationalWork work = null)
		{
			return new WorkExecutionContext(work);
		}

		private WorkExecutionContext(IComputationalWork work = null) : this(null, work, CancellationToken.None) { }

		/// <summary>
		/// Returns true if the variable is assigned in this context
		/// </summary>
		/// <param name="variableName">The variable to seek</param>
		/// <param name="searchContextHierarchy">if true, all parent context will also be searched for one that has the variable assigned</param>
		/// <returns></returns>
		public bool IsAssigned(string variableName, bool searchContextHierarchy = true)
		{
			if (variables.ContainsKey(variableName))
			{
				return true;
			}

			// Passing false stops at this context, but the recursive call uses the default, so
			// once the parent is reached every ancestor is searched.
			return parentContext != null && searchContextHierarchy && parentContext.IsAssigned(variableName);
		}

		void IExecutionContext.UpdateProgress(double progress, string message)
		{
			Status = WorkStatus.InProgress;
			UpdateProgress(progress, message);
		}

		/// <summary>
		/// Fail, Abort and Complete set Progress to 1 directly, bypassing the precision check, and
		/// raise an event only if the status or message changes.
		/// </summary>
		void IExecutionContext.Fail(string message, Exception e)
		{
			Progress = 1;
			Exception = e;
			UpdateStatus(WorkStatus.Failed, message);
		}

		void IExecutionContext.Abort(string message)
		{
			Progress = 1;
			UpdateStatus(WorkStatus.Aborted, message);
		}

		void IExecutionContext.Complete(object result, string message)
		{
			Result = result;
			Progress = 1;
			UpdateStatus(WorkStatus.Completed, message);
		}

		/// <summary>
		/// Children share this context's cancellation token and are kept so the parent can average
		/// their progress.
		/// </summary>
		IExecutionContext IExecutionContext.Derive(IComputationalWork work)
		{
			var derivedContext = new WorkExecutionContext(this, work, CancellationToken);

			derivedContexts.Add(derivedContext);

			return derivedContext;
		}

		internal WorkExecutionContext GetRootContext()
		{
			if (parentContext != null)
			{
				return parentContext.GetRootContext();
			}

			return this;
		}

		private void DerivedContextUpdated(IExecutionContext derivedContext)
		{
			// While this work runs, its progress is the mean of the contexts derived from it.
			if (Status == WorkStatus.Completed || Status == WorkStatus.Failed || Status == WorkStatus.Aborted)
			{
				return;
			}

			Status = WorkStatus.InProgress;
			// Two children at 1.0 and 0.0 give this context 0.5, and that value still passes
			// through the precision check before any event is raised.
			UpdateProgress(derivedContexts.Average(c => c.Progress), derivedContext.Message);
		}

		private bool UpdateProgress(double progress, string message)
		{
			if (!ProgressUpdateIsRequired(progress, message))
			{
				return false;
			}

			// The event is raised before Progress and Message are stored, so a handler reading the
			// context sees the old values while the event args carry the new ones.
			WorkEvent?.Invoke(this, ExecutableWorkEventArgs.CreateExecutableWorkEvent(this, Status, progress, message));

			Progress = progress;

			Message = message;

			// Propagating after storing lets the parent's average include this context's new
			// progress.
			parentContext?.DerivedContextUpdated(this);

			return true;
		}



		private bool UpdateStatus(WorkStatus workStatus, string message)
		{
			if (!StatusUpdateIsRequired(workStatus, message))
			{
				return false;
			}

			WorkEvent?.Invoke(this, ExecutableWorkEventArgs.CreateExecutableWorkEvent(this, workStatus, Progress, message));

			Status = workStatus;
			Message = message;

			parentContext?.DerivedContextUpdated(this);

			return true;
		}



		private bool StatusUpdateIsRequired(WorkStatus workStatus, string message)
		{
			return workStatus != Status || message != Message;
		}

		private bool ProgressUpdateIsRequired(double progress, string message)
		{
			return Math.Abs(progress - Progress) >= ProgressComparisonPrecision || message != Message;
		}
	}
}
