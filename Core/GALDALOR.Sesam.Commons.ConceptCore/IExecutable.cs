using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Interface of Functionality object
/// 
/// Workspace object is responsible for managing one functionality.
/// </summary>
public interface IExecutable : IReferencableConcept
{
    /// <summary>
    /// Flags if results are up to date
    /// </summary>
    bool Executed { get; set; }

    /// <summary>
    /// Check if concept can execute
    /// </summary>
    /// <returns>true if concept can execute</returns>
    bool CanExecute();

    /// <summary>
    /// Execute concept asynchronously
    /// </summary>
    IActivity ExecuteAsync();

    /// <summary>
    /// Execute this concept.
    /// </summary>
    /// 
    /// <returns>True if execution is successfully completed, false otherwise</returns>
    new bool Execute();

    /// <summary>
    /// Check if concept is in active status
    /// </summary>
    /// <returns>true if concept is in active status</returns>
    bool IsInActiveStatus();

    /// <summary>
    /// Calculate hash code of the concept executable input.
    /// </summary>
    long GetInputHashCode();

    /// <summary>
    /// Determines whether the license exist for this executable.
    /// </summary>
    /// <returns>true if licence exists, false otherwise.</returns>
    bool HasLicenceToExecute();

    /// <summary>
    /// Determines whether the output directory should be cleaned before executing this executable.
    /// </summary>
    /// <returns>true if the output directory should be cleaned, false otherwise.</returns>
    bool ShouldCleanOutputDirectory();
}
