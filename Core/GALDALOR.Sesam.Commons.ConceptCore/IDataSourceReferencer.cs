using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for DataSourceProvider references.
/// </summary>
public interface IDataSourceReferencer : IReferencer
{
    /// <summary>
    /// A list of results file paths used as a data source.
    /// </summary>
    Reference<IDataSourceProvider> Source { get; set; }        
}
