using MELVENIX.One.Compute.Core.FlowModel;
using OBBEBEX.One.Compute.WorkExecution.ExecutionModel;

namespace OBBEBEX.One.Compute.WorkExecution.FlowModelExtensions
{
	/// <summary>
	/// Rudimentary extensions to the work item flow model
	/// </summary>
	public static class WorkItemExtensions
	{
		/// <summary>
		/// Builds a <see cref="IComputationalWork"/> for the provided WorkItem
		/// with a <see cref="WorkBuilder"/> instance
		/// </summary>
		/// <param name="workItem">The work item to execute</param>
		/// <returns>An executable work item</returns>
		public static IComputationalWork BuildExecutableWork(this WorkItem workItem)
		{
			// Returns null only if the default builder is null.
			return WorkBuilder.DefaultWorkBuilder?.BuildExecutableWork(workItem);
		}
	}
}
