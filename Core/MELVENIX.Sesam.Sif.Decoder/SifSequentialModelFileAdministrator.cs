/*
 * A model file administrator that only builds the model. CreateModel hands the reader to a builder
 * created for the user folder and returns its result, and Close or Dispose closes that builder.
 * Every read method throws NotImplementedException.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public class SifSequentialModelFileAdministrator : ISifModelFileAdministrator
  {
    private readonly ISifModelBuilder _modelBuilder;
    public SifSequentialModelFileAdministrator(string userFolder, IUserDataTypes userDataTypes, int ihref, int maxNumberOfSetsInBuffer)
    {
      // Only userFolder is used; the data types, ihref and buffer size are not stored.
      _modelBuilder = SifModelBuilderFactory.Create(userFolder);
    }

    /// <summary>
    /// Create the model datatypes dimensions from the reader
    /// </summary>
    public int CreateModel(ISifModelReader reader, bool oldPtab = false)
    {
      // oldPtab is not passed on to the builder.
      return _modelBuilder.CreateModel(reader);
    }

    public double[] ReadExt(string cardName, long[] id, SifIndexType indexType)
    {
      throw new NotImplementedException();
    }

    public bool ReadText(string cardName, long[] id, SifIndexType indexType, out string text)
    {
      throw new NotImplementedException();
    }

    public List<ISifData> ReadText(string cardName, long[] id)
    {
      throw new NotImplementedException();
    }

    public void SetFirstTimeReadAll(string cardName)
    {
      throw new NotImplementedException();
    }

    public List<ISifData> ReadAll(string cardName, SifIndexType indexType, long blockSize, out bool noMoreData)
    {
      throw new NotImplementedException();
    }

    public List<ISifData> ReadCard(string cardName, long[] id, SifIndexType indexType)
    {
      throw new NotImplementedException();
    }

    public void Close()
    {
      _modelBuilder.Close();
    }

    public void Dispose()
    {
      Close();
    }
  }
}
