namespace GALDALOR.Sesam.Commons.ConceptCore;

using System;

/// <summary>
/// This message is sent for a concept being added to the workspace.
/// </summary>
public record ConceptAddedMessage(IConcept Concept, bool SuppressAutoVisibility = false);

/// <summary>
/// This message is sent for a concept being deleted from the workspace.
/// </summary>
public record ConceptDeletingMessage(IConcept Concept);

/// <summary>
/// This message is sent for a concept deleted from the workspace.
/// </summary>
public record ConceptDeletedMessage(Concept Concept, IConcept Parent);

/// <summary>
/// This message requests a view for a concept be opened in the application.
/// </summary>
public class OpenDocumentViewMessage(
    IConcept concept,
    Type conceptType = null,
    Type viewModelType = null,
    bool updateDocument = false,
    bool isUserInitiated = false)
{
    public IConcept Concept { get; } = concept;

    /// <summary>
    /// Falls back to the concept's runtime type; both stay null when the concept is null.
    /// </summary>
    public Type ConceptType { get; } = conceptType ?? concept?.GetType();

    public Type ViewModelType { get; } = viewModelType;

    public bool UpdateDocument { get; set; } = updateDocument;

    public bool IsUserInitiated { get; set; } = isUserInitiated;


    /// <summary>
    /// Equality ignores UpdateDocument and IsUserInitiated, so two requests for the same concept
    /// and view count as the same request.
    /// </summary>
    public override bool Equals(object obj) =>
        obj != null &&
        Concept == ((OpenDocumentViewMessage)obj).Concept &&
        ConceptType == ((OpenDocumentViewMessage)obj).ConceptType &&
        ViewModelType == ((OpenDocumentViewMessage)obj).ViewModelType;

    /// <summary>
    /// Built from the same three members as Equals so equal messages hash alike.
    /// </summary>
    public override int GetHashCode() => (Concept?.GetHashCode() ?? 0) ^ (ConceptType?.GetHashCode() ?? 0) ^ (ViewModelType?.GetHashCode() ?? 0);
}

public record OpenToolViewMessage(Type ConceptType);

/// <summary>
/// This message is a workspace object changed event.
/// </summary>
public abstract record WorkspaceObjectMessage(IWorkspaceObject WorkspaceObject);

/// <summary>
/// This message is a workspace object detached event.
/// </summary>
public record WorkspaceObjectDetachedMessage(IWorkspaceObject WorkspaceObject)
    : WorkspaceObjectMessage(WorkspaceObject);

/// <summary>
/// This message is a workspace object attached event.
/// </summary>
public record WorkspaceObjectAttachedMessage(IWorkspaceObject WorkspaceObject)
    : WorkspaceObjectMessage(WorkspaceObject);

/// <summary>
/// This message is a workspace object detached event.
/// </summary>
public record SlimWorkspaceObjectDetachedMessage(IWorkspaceObject WorkspaceObject)
    : WorkspaceObjectMessage(WorkspaceObject);
