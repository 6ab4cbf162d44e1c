namespace OBBEBEX.One.Compute.WorkExecution.ExecutionModel
{
	/// <summary>
	/// Captures a named variable in an execution context
	/// </summary>
	public class Variable
	{
		/// <summary>
		/// The variables name
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Its value
		/// </summary>
		public object Value { get; }

		/// <summary>
		/// The values are fixed once made, so a Variable is a snapshot and not a live binding.
		/// </summary>
		public Variable(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}
}
