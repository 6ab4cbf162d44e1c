using MELVENIX.One.Compute.Core.FlowModel;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Used to build execution work items for to inject into a work flow
	/// </summary>
	public interface IExecutableWorkBuilder
	{

		/// <summary>
		/// Returns true if the decorator can build an execution item for the provided work
		/// </summary>
		/// <param name="workItem"></param>
		/// <returns></returns>
		bool CanBuild(WorkItem workItem);

		/// <summary>
		/// Attaches a IComputationalWork to the provided work item
		/// </summary>
		/// <param name="workItem">The work item to build something for</param>
		/// <returns></returns>
		IComputationalWork BuildExecutableWork(WorkItem workItem);

		/// <summary>
		/// Add a builder to the chain
		/// </summary>
		/// <param name="builder">The builder to add</param>
		void AddBuilder(IExecutableWorkBuilder builder);

	}

	/// <summary>
	/// Typed version of IExecutableWork
	/// </summary>
	/// <typeparam name="TIn">Input type</typeparam>
	/// <typeparam name="TOut">Output type</typeparam>
	public interface IExecutableWork<in TIn, out TOut> : IComputationalWork
	{
		/// <summary>
		/// Execute the work item with the provided input
		/// </summary>
		/// <param name="input">The input to work</param>
		/// <param name="executionContext">The execution context to use</param>
		/// <returns>The result of work</returns>
		TOut Execute(TIn input, IExecutionContext executionContext = null);
	}
}
