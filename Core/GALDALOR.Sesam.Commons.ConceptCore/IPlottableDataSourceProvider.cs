/*
 * Contract for a concept that supplies data sources for plotting; HasSubSource defaults to false.
 */
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public interface IPlottableDataSourceProvider : IReferencableConcept
    {
        IEnumerable<DataSource> GetPlottableDataSources();

        bool HasSubSource => false;
    }
}
