using System;
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Message indicating that the collection of selected models has changed
	/// </summary>
	public class SelectedModelsChangedMessage
	{
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="oldConcepts">Concepts that are no longer selected</param>
		/// <param name="parts">Concepts that are now selected</param>
		public SelectedModelsChangedMessage(IEnumerable<Concept> oldConcepts, IEnumerable<WorkspaceObject> parts)
		{
			// Null is rejected; pass an empty sequence when nothing was previously selected.
			OldConcepts = oldConcepts ?? throw new ArgumentNullException(nameof(oldConcepts));
			Parts = parts ?? throw new ArgumentNullException(nameof(parts));
		}
		/// <summary>
		/// Concepts that are no longer selected
		/// </summary>
		public IEnumerable<Concept> OldConcepts { get; private set; }
		/// <summary>
		/// Concepts that are now selected
		/// </summary>
		public IEnumerable<WorkspaceObject> Parts { get; }
		/// <summary>
		/// The active concept in the message
		/// </summary>
		public IEnumerable<Concept> Concepts => Parts.Select(w => w.GetAncestor<Concept>(true)).Where(x => x != null).Distinct();
	}
}
