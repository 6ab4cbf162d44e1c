/*
 * Holds up to three table dimensions and can unpack them from one combined count.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class DataGroupTableDimension : IDataGroupTableDimension
{
    public DataGroupTableDimension()
    {
    }

    public DataGroupTableDimension(long first, long second, long third = 0)
    {
        First = first;
        Second = second;
        Third = third;
    }

    public long First { get; set; }
    public long Second { get; set; }
    public long Third { get; set; }

    /// <summary>
    /// With 2 references the count is split at 100000, so 300012 gives First 3 and Second 12, and
    /// Third is left unchanged. With 3 references it splits by thousands, so 2005007 gives First 2,
    /// Second 5 and Third 7. With any other value the whole count goes to First.
    /// </summary>
    public void DimensionsToBeDecoded(long tableDimension, int numberOfReferenceValues = 0)
    {
        switch (numberOfReferenceValues)
        {
            case 2:
                Second = tableDimension % 100000;
                First = tableDimension / 100000;
                break;
            case 3:
                Third = tableDimension % 1000;
                Second = tableDimension % 1000000 / 1000;
                First = tableDimension / 1000000;
                break;
            default:
                First = tableDimension;
                break;
        }
    }
}
