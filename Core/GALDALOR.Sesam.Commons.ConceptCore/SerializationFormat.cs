namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// The formats available for concept serialization.
/// </summary>
public enum SerializationFormat
{
    /// <summary>
    /// XML is the default value, since it comes first.
    /// </summary>
    XML,
    JSON
}
