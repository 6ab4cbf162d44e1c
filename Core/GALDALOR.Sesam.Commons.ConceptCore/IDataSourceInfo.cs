namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for managing result set navigation data based on explicitly defined structure.
/// </summary>
public interface IDataSourceInfo
{
    /// <summary>
    /// Name of the data source
    /// </summary>
    public string SourcePropertyType { get; set; }

    /// <summary>
    /// Type of the data that is shown in the data source.
    /// </summary>
    public string ItemsSourceType { get; set; }
    
    /// <summary>
    /// Type of the data that is used to define subtype or inner data type when needed.
    /// </summary>
    public string SubItemsSourceType { get; set; }
}
