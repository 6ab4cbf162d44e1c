using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for concepts that provide data sources.
/// </summary>
public interface IDataSourceProvider : IReferencableConcept
{
    /// <summary>
    /// Get the data sources provided by this concept.
    /// </summary>
    IEnumerable<DataSource> GetDataSources();
}
