using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Message indicating that a concept concept shall be set as active AND selected
	/// </summary>
	/// <remarks>
	/// This message should be sent by any component (i.e. model tree or 3D view) to change
	/// the current set of selected concepts.
	/// </remarks>
	public class SetSelectedModelsMessage
	{
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="concept">Concept to set as selected and active</param>
		/// <param name="parts">Concepts to set as selected</param>
		public SetSelectedModelsMessage(Concept concept, IEnumerable<WorkspaceObject> parts)
		{
			// Neither argument is null-checked, unlike SelectedModelsChangedMessage.
			Concept = concept;
			// The sequence is stored as given without copying, so a lazy or mutable source is read
			// when receivers enumerate it.
			Parts   = parts;
		}
		/// <summary>
		/// Concept to set as selected and active
		/// </summary>
		public Concept Concept { get; private set; }
		/// <summary>
		/// Concepts to set as selected
		/// </summary>
		public IEnumerable<WorkspaceObject> Parts { get; private set; }
	}
}
