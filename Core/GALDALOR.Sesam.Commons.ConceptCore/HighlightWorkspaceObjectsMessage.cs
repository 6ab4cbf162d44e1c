using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Broadcasted when one or several concepts have been selected programmatically. Typically this kind of message is broadcasted
/// from a backstage client reacting upon a <see cref="SelectionChangedMessage"/> 
/// </summary>
public class HighlightWorkspaceObjectsMessage
{
    /// <summary>
    /// No argument is checked, so any of them may be null.
    /// </summary>
    public HighlightWorkspaceObjectsMessage(object sender, IEnumerable<IWorkspaceObject> workspaceObjects, IConcept parentConcept)
    {
        Sender = sender;
        WorkspaceObjects = workspaceObjects;
        ParentConcept = parentConcept;
    }

    public object Sender { get; }

    public IEnumerable<IWorkspaceObject> WorkspaceObjects { get; }

    public IConcept ParentConcept { get; }
}
