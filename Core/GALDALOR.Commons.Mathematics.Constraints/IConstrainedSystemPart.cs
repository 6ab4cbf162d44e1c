namespace GALDALOR.Commons.Mathematics.Constraints
{
	/// <summary>
	/// One function of a system, working on a contiguous run of the system's variables.
	/// </summary>
	public interface IConstrainedSystemPart
	{
		int NumberOfVariables { get; }

		/// <summary>
		/// Index the first variables of this part relative to the system.
		/// </summary>
		int GlobalVariableOffset { get; set; }

		void Update(double[] configuration);

		double FunctionValue { get; }

		/// <summary>
		/// Partial derivative with respect to this part's variable i, counted from
		/// GlobalVariableOffset.
		/// </summary>
		double Gradient(int i);
	}
}
