namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Message indicating that concept models has been attached
	/// </summary>
	public class ConceptModelsAttachedMessage
	{
		/// <summary>
		/// Affected concept
		/// </summary>
		public Concept Concept { get; set; }
	}
}
