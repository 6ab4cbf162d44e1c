namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Describes the loading state of concept
/// </summary>
public enum LoadingState
{
    /// <summary>
    /// Currently unknown
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Not loaded but ready for loading
    /// </summary>
    Unloaded,

    /// <summary>
    /// Loaded
    /// </summary>
    Loaded,

    /// <summary>
    /// Loading currently in progress
    /// </summary>
    Loading,

    /// <summary>
    /// Loading failed
    /// </summary>
    LoadFailed,

    /// <summary>
    /// Loading canceled
    /// </summary>
    LoadCanceled
}

/// <summary>
/// Interface for concepts which should be load contents asynchronous
/// </summary>
public interface ILoadableConcept : IConcept
{
    /// <summary>
    /// Gets the <see cref="LoadingState"/>
    /// </summary>
    LoadingState LoadingState { get; }

    /// <summary>
    /// Gets the loading message (current action)
    /// </summary>
    string LoadingMessage { get; }

    /// <summary>
    /// Gets the loading progress (percent: 0 - 100)
    /// </summary>
    double LoadingProgress { get; }

    /// <summary>
    /// Sets the loading state to LoadingCanceled and informs background thread calling cancelation
    /// </summary>
    void CancelLoad();

    /// <summary>
    /// Loads the concept asynchronous
    /// </summary>
    void LoadAsync();

    /// <summary>
    /// Reloads the concept asynchronous
    /// </summary>
    void ReloadAsync();

    /// <summary>
    /// Determines whether this instance can reload. The concept is not currently loading.
    /// </summary>
    bool CanReload();
}
