/*
 * Builds a model index in one pass over the reader. Each non-null card is named by its trimmed
 * upper-case ident, and its index triplet is derived from its data. The name and that triplet
 * index go to a bucket handler created for the user folder.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Text;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public class SifSequentialModelBuilder : ISifModelBuilder
  {
    private readonly ISifBucketHandler _bucketHandler;
    public SifSequentialModelBuilder(string userFolder)
    {
      _bucketHandler = SifBucketHandlerFactory.Create(userFolder, 3);
    }


    public int CreateModel(ISifModelReader reader)
    {
      ComparableTriplet<int> indexInfo = default;
      while (!reader.EndOfFile)
      {
        ISifData card = reader.ReadCard();
        if (card != null)
        {
          var name = card.Ident.Trim().ToUpperInvariant();
          CoreDefinitions.GetSifDataPairsIndexInfo(CoreDefinitions.IsSifDataType(name), name, card.Data, out indexInfo, false, false);
          _bucketHandler.Add(name, SifIndexFactory.Create(indexInfo.X, indexInfo.Y, indexInfo.Z));
        }
      }
      // Always returns 0, whatever was read.
      return 0;
    }

    public void Close()
    {
      _bucketHandler.Close();
    }

    public void Dispose()
    {
      Close();
    }
  }
}
