using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// A table interface.
/// </summary>
public interface ITable : IConcept
{
    /// <summary>
    /// Get the actual data source for the concept.
    /// </summary>
    DataSource GetActualDataSource();

    /// <summary>
    /// Indicates that the table X and Y values should be flipped.
    /// </summary>
    bool IsFlipped { get; }

    /// <summary>
    /// Indicates that table units should be shown.
    /// </summary>
    bool ShowUnit { get; }

    /// <summary>
    /// Gets the ITableColumn from the ViewSettings definition.
    /// </summary>
    IList<ITableColumn> GetColumns();
}
