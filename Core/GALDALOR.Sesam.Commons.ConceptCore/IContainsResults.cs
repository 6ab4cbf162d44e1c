namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for concepts that contain results.
/// </summary>
public interface IContainsResults : IConcept
{
    /// <summary>
    /// True if results are up-to-date, false otherwise.
    /// </summary>
    bool AreResultsUpToDate { get; }
}
