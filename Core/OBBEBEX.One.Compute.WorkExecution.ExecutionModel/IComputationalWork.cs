using MELVENIX.One.Compute.Core.FlowModel;

namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// The basic unit of executable work
	/// </summary>
	public interface IComputationalWork
	{
		/// <summary>
		/// Original source of this object
		/// </summary>
		WorkItem Source { get; }

		/// <summary>
		/// Check if this work can execute
		/// </summary>
		/// <returns>True if the work can execute</returns>
		bool CanExecute();

		/// <summary>
		/// Perform some work and return a result
		/// </summary>
		/// <param name="input">Ipnput to work</param>
		/// <param name="executionContext">The execution context, optional</param>
		/// <returns>The resulting work produced</returns>
		/// <exception cref="Exception">Implementation issue, but yes if you throw you must be prepared to handle</exception>
		object Execute(object input, IExecutionContext executionContext = null);
	}
}
