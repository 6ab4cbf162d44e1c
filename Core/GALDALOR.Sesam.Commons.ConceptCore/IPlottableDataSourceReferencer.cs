using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;
    
/// <summary>
    /// Interface for DataSourceProvider references.
    /// </summary>
public interface IPlottableDataSourceReferencer : IReferencer
{
    /// <summary>
    /// A list of results file paths used as a data source.
    /// </summary>
    Reference<IPlottableDataSourceProvider> Source { get; set; }
}
