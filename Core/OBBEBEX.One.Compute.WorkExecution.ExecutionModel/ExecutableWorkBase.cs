using System;
using System.Collections.Generic;
using System.Threading;
using MELVENIX.One.Compute.Core.FlowModel;
namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{

	/// <summary>
	/// Rudimentary <see cref="IComputationalWork"/> base
	/// Just provides implementation of Execute
	/// </summary>
	public abstract class ExecutableWorkBase : WorkItem, IComputationalWork
	{
		/// <summary>
		/// Original source of this object
		/// </summary>
		public WorkItem Source { get; set; }

		/// <inheritdoc />
		public override IEnumerable<WorkItem> GetDescendants()
		{
			// Executable work has no child items by default.
			yield break;
		}

		/// <summary>
		/// Check if this work can execute
		/// </summary>
		/// <returns></returns>
		public virtual bool CanExecute()
		{
			return true;
		}

		/// <inheritdoc />
		public object Execute(object input, IExecutionContext executionContext = null)
		{
			if (executionContext == null)
			{
				// Without a supplied context, a fresh root is made and status events go to a
				// context nobody else holds.
				executionContext = WorkExecutionContext.CreateRootContext(this);
			}

			if (!CanExecute())
			{
				var ex = new InvalidOperationException($"Work of type {GetType()} is unable to execute.");

				// Fail records the failure on the context and hands back the exception so it can
				// be thrown.
				throw Fail(executionContext, ex.Message, ex);
			}

			try
			{
				var result = Process(input, executionContext);
				return Complete(executionContext, result);
			}
			catch (Exception e)
			{
				// Failures from Process mark the context Failed and are rethrown with the original
				// exception.
				throw Fail(executionContext, e.Message, e);
			}
		}

		protected abstract object Process(object input, IExecutionContext executionContext);

		protected static object Complete(IExecutionContext context, object result, string message = null)
		{
			context.Complete(result, message);

			return result;
		}

		protected static Exception Fail(IExecutionContext context, string message = null, Exception exception = null)
		{
			context.Fail(message, exception);

			// When no exception is given, a plain Exception carrying the message is made.
			return exception ?? new Exception(message);
		}

		protected IExecutionContext CreateRootExecutionContext()
		{
			return new WorkExecutionContext(null, this, CancellationToken.None);
		}
	}

	/// <summary>
	/// Work base class
	/// Provides implementation of the <see cref="ExecutableWorkBase.Execute"/> method
	/// It is highly recommended that all implementation builds on this base class
	/// </summary>
	/// <typeparam name="TIn">The input type expected</typeparam>
	/// <typeparam name="TOut">The output type produced</typeparam>
	public abstract class ExecutableWorkBase<TIn, TOut> : ExecutableWorkBase, IExecutableWork<TIn, TOut>
	{
		public TOut Execute(TIn input, IExecutionContext executionContext = null)
		{
			if (executionContext == null)
			{
				// Same as the root context made by CreateRootContext, with no parent and no
				// cancellation.
				executionContext = new WorkExecutionContext(null, this, CancellationToken.None);
			}

			if (!CanExecute())
			{
				var ex = new InvalidOperationException($"Work of type {GetType()} is unable to execute.");

				throw Fail(executionContext, ex.Message, ex);
			}

			try
			{
				var result = Process(input, executionContext);
				// The cast throws InvalidCastException when Process returns a value that is not a
				// TOut.
				return (TOut)Complete(executionContext, result);
			}
			catch (Exception e)
			{
				throw Fail(executionContext, e.Message, e);
			}
		}

		/// <inheritdoc />
		protected sealed override object Process(object input, IExecutionContext executionContext)
		{
			// A null input fails this test even when TIn is a reference type, so null is rejected.
			if (input is TIn)
			{
				var typedInput = (TIn)input;
				return Process(typedInput, executionContext);
			}
			else
			{
				var message = $"Input must be of type {typeof(TIn)}";
				throw Fail(executionContext, message, new ArgumentException(message));
			}
		}

		protected abstract TOut Process(TIn input, IExecutionContext executionContext);
	}
}
