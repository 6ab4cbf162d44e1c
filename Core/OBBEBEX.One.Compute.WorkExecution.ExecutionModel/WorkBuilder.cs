/*
 * Turns flow-model work items into executable work, checking the built-in cases first and then a
 * chain of extra builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.One.Compute.Core.FlowModel;
namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	public class WorkBuilder : IExecutableWorkBuilder
	{
		private readonly List<IExecutableWorkBuilder> builderChain;

		public WorkBuilder(IEnumerable<IExecutableWorkBuilder> builderChain = null)
		{
			// The given builders are copied into a new list, so later changes to the caller's
			// collection do not alter the chain.
			var chain = builderChain?.ToList();
			chain ??= new List<IExecutableWorkBuilder>();

			this.builderChain = chain;
		}

		/// <summary>
		/// This is one shared instance with an empty chain, so builders added to it through
		/// AddBuilder apply to every caller that uses the default.
		/// </summary>
		public static IExecutableWorkBuilder DefaultWorkBuilder { get; } = new WorkBuilder();

		public bool CanBuild(WorkItem workItem)
		{
			if (workItem is IComputationalWork || workItem is ICanBuildComputationalWork)
			{
				return true;
			}

			if (workItem is SequentialWork || workItem is WorkUnit)
			{
				return true;
			}

			return builderChain.Any(b => b.CanBuild(workItem));
		}

		public IComputationalWork BuildExecutableWork(WorkItem workItem)
		{
			// This is checked before IComputationalWork, so an item implementing both is built
			// through its own Build rather than returned as is.
			if (workItem is ICanBuildComputationalWork builder)
			{
				return builder.Build(this);
			}

			if (workItem is IComputationalWork work)
			{
				return work;
			}

			switch (workItem)
			{
				case SequentialWork sequentialWork:
					return new SequentialWorkExecutor(sequentialWork, this);

				// CanBuild lists WorkUnit, so a WorkUnit builds here even when no chained builder
				// accepts it.
				case WorkUnit workUnit:
					return new WorkUnitExecutor(workUnit, this);

			}

			// When several chained builders accept the item, the first one added wins.
			var workBuilder = builderChain.FirstOrDefault(b => b.CanBuild(workItem));

			if (workBuilder != null)
			{
				return workBuilder.BuildExecutableWork(workItem);
			}

			throw new ArgumentException($"Unable to find a way to execute work items of type {workItem.GetType()}");
		}

		public void AddBuilder(IExecutableWorkBuilder builder)
		{
			if (builderChain.Contains(builder))
			{
				return;
			}

			builderChain.Add(builder);
		}
	}
}
