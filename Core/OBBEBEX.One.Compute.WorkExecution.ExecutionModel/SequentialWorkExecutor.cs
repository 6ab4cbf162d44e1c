/*
 * Executes a SequentialWork as a fixed array of steps built once at construction. DataFlowOptions
 * picks one of three data flows: one collection element per step, output chained to the next
 * input, or the same input to every step with the results gathered in a list. Each step runs in a
 * context derived from the executor's context, so its progress rolls up into that context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.One.Compute.Core.FlowModel;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{

	/// <summary>
	/// Work flow model extension that provides execution for <see cref="SequentialWork"/>
	/// Execute the collection of <see cref="IComputationalWork"/> either serially or pipeline style
	/// </summary>
	public class SequentialWorkExecutor : ExecutableWorkBase
	{
		private readonly SequentialWork sequentialWork;
		private readonly IComputationalWork[] workSequence;

		public SequentialWorkExecutor(SequentialWork sequentialWork, IExecutableWorkBuilder workBuilder)
		{
			this.sequentialWork = sequentialWork;

			// Every work item is built up front with the supplied builder, so any exception from
			// the builder surfaces from this constructor rather than at execution.
			workSequence = sequentialWork.WorkItems.Select(workBuilder.BuildExecutableWork).ToArray();

		}

		public override bool CanExecute()
		{
			// An empty sequence counts as executable, since All over no elements is true.
			return workSequence.All(w => w.CanExecute());
		}

		protected override object Process(object input, IExecutionContext executionContext)
		{

			if (!CanExecute())
			{
				var ex = new InvalidOperationException("One or more work items in the sequence are not of type IExecutableWork");
				throw Fail(executionContext, ex.Message, ex);
			}

			if (executionContext == null)
			{
				executionContext = CreateRootExecutionContext();
			}

			object result = null;

			switch (sequentialWork.DataFlowOptions)
			{
				case SequentialWork.ExecutableWorkDataFlowOptions.SplitCollection:
					if (input is IEnumerable enumerable)
					{
						// Element i goes to step i, so for input [a, b] and two steps the result
						// is an object[] holding the two step results in order.
						return ProcessCollectionInput(enumerable, executionContext);
					}
					else
					{
						var message =
							"SequentialWork.ExecutableWorkDataFlowOptions.SplitCollection requires a collection as input";
						throw Fail(executionContext, message, new ArgumentException(message));
					}

				// Chains the steps: for steps f then g and input x the result is g(f(x)), and with
				// no steps the result stays null.
				case SequentialWork.ExecutableWorkDataFlowOptions.StandardPipeline:
					foreach (var work in workSequence)
					{
						var stepContext = executionContext.Derive(work);

						try
						{
							result = work.Execute(input, stepContext);
						}
						catch (Exception e)
						{
							// A failing step is recorded and rethrown, so the chain stops here.
							throw Fail(executionContext, e.Message, e);
						}

						input = result;
					}

					break;

				default:
					var results = new List<object>();
					foreach (var work in workSequence)
					{
						var stepContext = executionContext.Derive(work);

						try
						{
							var stepResult = work.Execute(input, stepContext);
							results.Add(stepResult);
						}
						catch (Exception e)
						{
							// Here a failing step marks the context failed but the loop goes on,
							// and that step adds no entry to results, so the list can be shorter
							// than the sequence.
							Fail(executionContext, e.Message, e);
						}
					}

					result = results;

					break;
			}

			return Complete(executionContext, result);
		}

		private object ProcessCollectionInput(IEnumerable input, IExecutionContext executionContext = null)
		{
			if (!CanExecute())
			{
				// NB: This is not supposed to FAIL, it is an invalid parameter to add
				throw new InvalidOperationException("One or more work items in the sequence are not of type IExecutableWork");
			}

			if (executionContext == null)
			{
				executionContext = CreateRootExecutionContext();
			}

			var inputArray = input.Cast<object>().ToArray();

			if (inputArray.Length != workSequence.Length)
			{
				// NB: This is not supposed to FAIL, it is an invalid parameter to add
				throw new ArgumentException("Input array must be of equal length as the work sequence", nameof(input));
			}

			var result = new object[workSequence.Length];

			for (int i = 0; i < workSequence.Length; i++)
			{
				var work = workSequence[i];
				var value = inputArray[i];
				var stepContext = executionContext.Derive(work);

				result[i] = workSequence[i].Execute(value, stepContext);
			}

			return Complete(executionContext, result);
		}
	}
}
