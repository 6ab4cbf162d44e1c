/*
 * Contract for one ITable column: data field, property, optional width, unit, selected unit,
 * format and formatted header.
 */
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// A table column interface.
/// </summary>
public interface ITableColumn
{
    string DataField { get; }
    string PropertyName { get; }
    double? Width { get; }
    ITable ParentTable { get; }
    string Unit { get; }
    IQuantity SelectedUnit { get; }
    string Format { get; }
    string GetFormattedHeader();
}
