namespace GALDALOR.Sesam.Commons.ConceptCore; 

/// <summary>
/// Carries the concept to be opened, with no validation or behaviour of its own.
/// </summary>
public class OpenMessage
{
    /// <summary>
    ///     Gets or sets the concept instance to be opened.
    /// </summary>
    public Concept Concept { get; set; }
}
