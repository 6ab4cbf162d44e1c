using MELVENIX.One.Compute.Core.FlowModel;
using OBBEBEX.One.Compute.WorkExecution.ExecutionModel;

namespace OBBEBEX.One.Compute.WorkExecution
{
	/// <summary>
	/// Interface for services supporting computational work flow model execution
	/// </summary>
	public interface IComputationalWorkExecutionService
	{
		/// <summary>
		/// Submit a work item for execution
		/// </summary>
		/// <param name="work">The work to execute</param>
		/// <param name="input">Initial input</param>
		/// <param name="rootExecutionContext">Optional context, may be null, if so will be initialized automatically</param>
		/// <returns>An IWorkExecutionMonitor aware of the produced execution context</returns>
		IWorkExecutionMonitor SubmitWork(WorkItem work, object input, IExecutionContext rootExecutionContext = null);
	}
}
