namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Message indicating that a concept has been toggled set to visible or invisible
	/// </summary>
	public class ConceptVisibilityChangedMessage
	{
		/// <summary>
		/// The concept that is concerned
		/// </summary>
		public Concept Concept { get; set; }
		/// <summary>
		/// True if concept is set to visible, false if it is set to invisible
		/// </summary>
		public bool IsVisible { get; set; }
		/// <summary>
		/// Back reference to the view settings that sends the message
		/// </summary>
		public ViewSetting Sender { get; set; }
		/// <summary>
		/// If true the receivers can set this property to bubble the message again, after processing it
		/// </summary>
		public bool ShouldRequeue { get; set; }
	}
}
