/*
 * Stores double arrays at long positions, and each set is linked by a count of sets left and the
 * position of the previous set. GetData returns both values again through out parameters. The
 * remaining overloads turn one or more positions into ISifData lists, looked up by data name or by
 * IDataGroupTable, and can include chained data.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public interface IBackingStorage
{
    long NextPosition { get; }
    void FlushBuffer();
    void Close();

    double[] GetDataNonStruct(long position);
    long GetNumberOfSetsLeft(long positionToPreviousSet);
    void AddData(double[] data, long numberOfSetsLeft, long positionToPreviousSet);
    double[] GetData(long position, out long numberOfSetsLeft, out long positionToPreviousSet);

    List<ISifData> GetDataOnPosition(string name, long position, bool addChainedData);
    (ISifData, long) GetDataOnPositionAndPositionOfChainedData(string name, long position);
    List<ISifData> GetDataListOfPositions(string name, List<long> positions, bool addChainedData);

    List<ISifData> GetDataOnPosition(IDataGroupTable dataGroupTable, long position, bool addChainedData);
    List<ISifData> GetDataListOfPositions(IDataGroupTable dataGroupTable, long[] positions, long sizeToRead, bool addChainedData);
    List<ISifData> GetDataListOfPositions(IDataGroupTable dataGroupTable, List<long> positions, bool addChainedData = false);
}
