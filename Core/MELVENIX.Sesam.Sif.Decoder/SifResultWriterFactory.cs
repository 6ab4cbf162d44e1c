/*
 * Writes result cards to one SIF or SIU file whose name is built from the supplied pair. The
 * factory only forwards to the SifResultWriter constructor, which opens the file. WriteCard and
 * WriteIend then send each card to the SIF writer or the SIU writer, and FlushAndClose finishes
 * the file. For any other file type no writer is created and every method does nothing.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public static class SifResultWriterFactory
  {
    public static ISifResultWriter Create(KeyValuePair<int, KeyValuePair<int, int>> sup, string resultFilePrefix,
      SifFileType resultFileType = SifFileType.SIF)
    {
      return new SifResultWriter(sup, resultFilePrefix, resultFileType);
    }
  }

  public class SifResultWriter : ISifResultWriter
  {
    private readonly ISifWriter _sifWriter;
    private readonly SiuWriter _siuWriter;
    private readonly SifFileType _resultFileType;

    public SifResultWriter(KeyValuePair<int, KeyValuePair<int, int>> sup, string resultFilePrefix, SifFileType resultFileType = SifFileType.SIF)
    {
      _resultFileType = resultFileType;
      // The inner pair's key is the sub number and its value is the number of unit loads; the
      // outer key is not used.
      var subNumber = sup.Value.Key.ToString(CultureInfo.InvariantCulture);
      var numberOfUnitLoads = sup.Value.Value.ToString(CultureInfo.InvariantCulture);
      switch (_resultFileType)
      {
        case SifFileType.SIF:
          // Example: prefix "R" with 5 unit loads and sub number 1 gives R5.SIF, while sub number
          // 3 gives R5H3.SIF.
          var resultFileInfo = sup.Value.Key == 1
            ? new FileInfo(resultFilePrefix + numberOfUnitLoads + ".SIF")
            : new FileInfo(resultFilePrefix + numberOfUnitLoads + "H" + subNumber + ".SIF");
          _sifWriter = new SifWriter(new StreamWriter(resultFileInfo.FullName).BaseStream);
          break;
        case SifFileType.SIU:
          var resultFInfo = sup.Value.Key == 1
            ? new FileInfo(resultFilePrefix + numberOfUnitLoads + ".SIU")
            : new FileInfo(resultFilePrefix + numberOfUnitLoads + "H" + subNumber + ".SIU");
          _siuWriter = new SiuWriter(new StreamWriter(resultFInfo.FullName).BaseStream);
          break;
      }
    }

    public void FlushAndClose()
    {
      switch (_resultFileType)
      {
        case SifFileType.SIF:
          _sifWriter.Flush();
          _sifWriter.Close();
          break;
        case SifFileType.SIU:
          // SIU output gets a closing control record before the flush; SIF output is flushed and
          // closed directly.
          _siuWriter.WriteLastControl();
          _siuWriter.Flush();
          _siuWriter.Close();
          break;
      }
    }

    public void WriteCard(ISifData sifCard)
    {
      switch (_resultFileType)
      {
        case SifFileType.SIF:
          _sifWriter.WriteCard(sifCard, false);
          break;
        case SifFileType.SIU:
          _siuWriter.WriteCard(sifCard);
          break;
      }
    }

    public void WriteCard(string id, IEnumerable<double> values)
    {
      switch (_resultFileType)
      {
        case SifFileType.SIF:
          _sifWriter.WriteCard(id, values, false);
          break;
        case SifFileType.SIU:
          _siuWriter.WriteCard(id, values);
          break;
      }
    }

    public void WriteCard(string id, IEnumerable<float> values)
    {
      switch (_resultFileType)
      {
        case SifFileType.SIF:
          _sifWriter.WriteCard(id, values, false);
          break;
        case SifFileType.SIU:
          _siuWriter.WriteCard(id, values);
          break;
      }
    }

    /// <summary>
    /// Writes the "end of model" card to file
    /// </summary>
    public void WriteIend(int continuation = 0)
    {
      switch (_resultFileType)
      {
        case SifFileType.SIF:
          _sifWriter.WriteIend(continuation);
          break;
        case SifFileType.SIU:
          // For SIU, the end marker is written as an ordinary IEND card whose single value is the
          // continuation number.
          var card = SifDataFactory.Create("IEND");
          card.SetData(new[] { (double)continuation });
          _siuWriter.WriteCard(card);
          break;
      }
    }
  }
}
