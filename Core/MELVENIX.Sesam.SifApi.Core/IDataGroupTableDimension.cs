/*
 * Three settable extents, decoded from a table dimension value and an optional reference count.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface IDataGroupTableDimension
{
    long First { get; set; }
    long Second { get; set; }
    long Third { get; set; }
    void DimensionsToBeDecoded(long tableDimension, int numberOfReferenceValues = 0);
}
