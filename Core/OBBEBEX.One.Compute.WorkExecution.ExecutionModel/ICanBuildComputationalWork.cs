namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Marker interface for FlowModelExtensions that dynamically produces a <see cref="IComputationalWork"/>
	/// </summary>
	public interface ICanBuildComputationalWork
	{
		/// <summary>
		/// Builds an Executable work
		/// </summary>
		/// <param name="workBuilder">Additional work decorators to use</param>
		/// <returns></returns>
		IComputationalWork Build(IExecutableWorkBuilder workBuilder);
	}
}
