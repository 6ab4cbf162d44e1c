namespace GALDALOR.Commons.Mathematics.Constraints
{
	/// <summary>
	/// Interface for describing a system of functions,
	/// each working on a subset, some or all variables.
	/// </summary>
	public interface IConstrainedSystem
	{
		/// <summary>
		/// Each part covers its own slice of the variables; parts may share variables with one
		/// another through the system.
		/// </summary>
		IConstrainedSystemPart[] Parts { get; }

		IConstraint[] Constraints { get; }

		/// <summary>
		/// Indices into the system's variable space that the constraints act on.
		/// </summary>
		int[] ConstraintVariables { get; }

		/// <summary>
		/// Configuration at a given point in the total variable space.
		/// </summary>
		double[] Configuration { get; }

		/// <summary>
		/// Update the system by updating all parts making up this system.
		/// </summary>
		/// <param name="configuration">The configuration to update this system according to.</param>
		void Update(double[] configuration);

		/// <summary>
		/// Value of the system at the configuration last passed to Update.
		/// </summary>
		double FunctionValue { get; }
	}
}
