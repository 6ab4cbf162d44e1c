namespace GALDALOR.Sesam.Commons.ConceptCore;


/// <summary>
///     A message that requests rendering of a concept.
/// </summary>
public class RenderRequestMessage
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="RenderRequestMessage" /> class.
    /// </summary>
    /// <param name="concept">The concept.</param>
    /// <param name="isChildRequest">if set to <c>true</c> then the request is made as part of a request for the parent.</param>
    public RenderRequestMessage(Concept concept, bool isChildRequest = false)
    {
        // Concept is not checked for null, but GetHashCode dereferences it.
        Concept = concept;
        IsChildRequest = isChildRequest;
    }

    /// <summary>
    ///     Gets the concept to be rendered.
    /// </summary>
    public Concept Concept { get; }

    /// <summary>
    ///     Gets a value indicating whether this is a child request.
    /// </summary>
    /// <value><c>true</c> if this is a child request; otherwise, <c>false</c>.</value>
    public bool IsChildRequest { get; }

    /// <summary>
    ///     Gets a value indicating whether the previous selection should be reserved on the screen. This means that item is
    ///     highlighted instead of selected.
    /// </summary>
    /// <value><c>true</c> if the previous selection[s] should be reserved; otherwise, <c>false</c>.</value>
    public bool ReservePreviousSelection { get; private set; }

    /// <summary>
    ///     Reserves the previous selection.
    /// </summary>
    public RenderRequestMessage WithPreviousSelectionReserved()
    {
        // Mutates and returns this instance so the call can be chained on construction.
        ReservePreviousSelection = true;
        return this;
    }

    /// <summary>
    /// IsChildRequest is left out of equality, so a child and parent request for the same concept
    /// compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var renderRequest = obj as RenderRequestMessage;
        if (renderRequest == null) return false;

        // Concepts are compared by reference, not by their own Equals.
        return ReferenceEquals(Concept, renderRequest.Concept) && ReservePreviousSelection == renderRequest.ReservePreviousSelection;
    }

    public override int GetHashCode()
    {
        // Uses the concept's own hash while Equals uses reference identity; the two agree only if
        // the concept keeps the default hash.
        return Concept.GetHashCode() ^ ReservePreviousSelection.GetHashCode();
    }
}
