/*
 * Reads fatigue damage results back from a SIF file. The constructor opens the file through
 * SifDataReaderFactory and builds its model, ReadFatigueCheckPointResults decodes PVFATDAM records
 * into damage results, and Dispose closes the reader.
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public class FatigueResultReader : IFatigueResultReader
{
    private readonly ISifDataReader _fileAdapter;

    public FatigueResultReader(string fileName)
    {
        _fileAdapter = SifDataReaderFactory.Create(".", fileName, false);
        _fileAdapter.CreateModel();
    }

    /// <summary>
    /// Looks up PVFATDAM records keyed by result case then check point id, the same key order the
    /// writer sizes that table with. Each decoded entry becomes one full result, taking values[0]
    /// as damage and values[1] as cycle count; no matching record gives an empty list.
    /// </summary>
    public List<IResultPointDamageResult> ReadFatigueCheckPointResults(int checkPointId, int resultCase)
    {
        var sifDataList = _fileAdapter.ReadData("PVFATDAM",[resultCase, checkPointId]);

        List<IResultPointDamageResult> checkPointResults = [];

        if (sifDataList.Count != 0)
        {
            foreach (var sifData in sifDataList)
            {
                Pvfatdam pvfatdam = new(sifData.Data);
                var results = pvfatdam.GetDamageResults();
                foreach (var (sectorIndex, criticalPlaneIndex, resultPointNumber, values) in results)
                    checkPointResults.Add(ResultPointDamageResultFactory.Create(
                        resultPointNumber,
                        pvfatdam.ResultId,
                        pvfatdam.SesamEntityNumber,
                        values[0],
                        values[1],
                        sectorIndex,
                        criticalPlaneIndex));
            }
        }

        return checkPointResults;
    }

    public void Dispose()
    {
        _fileAdapter.Close();
    }
}
