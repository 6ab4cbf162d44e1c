using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Result set interface.
/// </summary>
public interface IResultsProvider
{
    /// <summary>
    /// Get result sets.
    /// </summary>
    IEnumerable<ResultSet> GetResults();
}
