using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface which allows modification of tab data sources mapping.
/// </summary>
public interface ITabDataSourcesMap : IConcept
{
    /// <summary>
    /// Gets the data source associated with the provided tab id.
    /// </summary>
    /// <param name="tabId">Name of the tab.</param>
    /// <param name="resultSet">The request result sets.</param>
    /// <param name="subResultSetTitle">Title of the subresulttable.</param>
    /// <returns>Data source associated with the tabName</returns>
    DataSource GetDataSourcesByTab(string tabId, string resultSet, string subResultSetTitle);
}
