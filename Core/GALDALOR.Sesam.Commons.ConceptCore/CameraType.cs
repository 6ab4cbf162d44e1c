namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// The kinds of camera projection.
/// </summary>
public enum CameraType
{
    /// <summary>
    /// Perspective is the default value, since it comes first.
    /// </summary>
    Perspective,
    Orthographic
}
