using MELVENIX.One.Compute.Core.FlowModel;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Work executor type
	/// </summary>
	public interface IWorkExecutor<in T> where T : WorkItem
	{
		/// <summary>
		/// Execute the work flow model item the with the provided execution context, and input
		/// </summary>
		/// <param name="workItem">The work flow item to execute</param>
		/// <param name="executionContext">The execution context</param>
		/// <param name="input">The input</param>
		/// <returns></returns>
		object Execute(T workItem, IExecutionContext executionContext, object input);
	}
}
