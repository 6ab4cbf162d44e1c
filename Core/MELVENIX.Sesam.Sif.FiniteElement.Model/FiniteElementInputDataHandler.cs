/*
 * Wraps a model file reader. The constructor only stores its settings, and CreateModel checks that
 * the file exists before it builds the inner reader. All other read calls go to that inner reader.
 * They need CreateModel to have built it first, since the field stays null until then. Most calls
 * trim the card name and convert it to upper case before passing it on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
  public class FiniteElementInputDataHandler : ISifDataReader
  {
    readonly string _userFolder;
    readonly string _modelName;
    readonly bool _processSelectedDataTypes;
    /// <summary>
    /// Only CreateModel assigns this, and then only when the file exists.
    /// </summary>
    private ISifDataReader _sifModelFileAdapter;

    public FiniteElementInputDataHandler(string userFolder, string modelName, bool processSelectedDataTypes)
    {
      _userFolder = userFolder;
      _modelName = modelName;
      _processSelectedDataTypes = processSelectedDataTypes;
    }
    
    public void Dispose()
    {
      // Safe to call before CreateModel, since the null check skips the close.
      _sifModelFileAdapter?.Close();
    }

    /// <summary>
    /// The model name is used as a full path. It returns -1 without building a reader if the file
    /// is missing, and otherwise returns whatever the inner reader's CreateModel returns.
    /// </summary>
    public int CreateModel()
    {
      var sif = new FileInfo(_modelName);  // model includes the full path
      if (!sif.Exists)
      {
        return -1;
      }
      _sifModelFileAdapter = SifDataReaderFactory.Create(_userFolder, _modelName, _processSelectedDataTypes);
      return _sifModelFileAdapter.CreateModel();
    }

    public long GetCount(string cardName)
    {
      return _sifModelFileAdapter.GetCount(cardName.ToUpperInvariant().Trim());
    }

    public double[] ReadExt(string cardName, long[] id)
    {
      return _sifModelFileAdapter.ReadExt(cardName.ToUpperInvariant().Trim(), id);
    }

    public long[] GetTabDimensions(string cardName)
    {
      return _sifModelFileAdapter.GetTabDimensions(cardName.ToUpperInvariant().Trim());
    }

    /// <summary>
    /// The text type check uses the raw card name, and only the call it forwards gets the
    /// normalized name. A card that is not a text type returns false with empty text and never
    /// touches the inner reader.
    /// </summary>
    public bool ReadText(string cardName, long[] id, out string text)
    {
      if (CoreDefinitions.IsSifBasicTextDataType(cardName) || CoreDefinitions.IsSifTdTextDataType(cardName))
        return _sifModelFileAdapter.ReadText(cardName.ToUpperInvariant().Trim(), id, out text);
      text = string.Empty;
      return false;
    }

    public List<ISifData> ReadText(string cardName, long[] id)
    {
      // A card that is not a text type gives an empty list instead of null.
      if (CoreDefinitions.IsSifBasicTextDataType(cardName) || CoreDefinitions.IsSifTdTextDataType(cardName))
        return _sifModelFileAdapter.ReadText(cardName.ToUpperInvariant().Trim(), id);
      return new List<ISifData> ();
    }

    public void SetFirstTimeReadAll(string cardName)
    {
      // Passes the card name as given, without trimming it or changing its case.
      _sifModelFileAdapter.SetFirstTimeReadAll(cardName);
    }

    public List<ISifData> ReadAll(string cardName, long blockSize, out bool noMoreData)
    {
      return _sifModelFileAdapter.ReadAll(cardName.ToUpperInvariant().Trim(), blockSize, out noMoreData); 
    }

    public List<ISifData> ReadAll(string cardName, long blockSize = 10000)
    {
      return _sifModelFileAdapter.ReadAll(cardName.ToUpperInvariant().Trim(), blockSize);
    }

    public List<ISifData> ReadAllBlock(string cardName, long blockSize)
    {
      return _sifModelFileAdapter.ReadAllBlock(cardName.ToUpperInvariant().Trim(), blockSize); 
    }

    public List<double[]> ReadAllAsDoubleArrayBlock(string cardName, long blockSize)
    {
      return _sifModelFileAdapter.ReadAllAsDoubleArrayBlock(cardName.ToUpperInvariant().Trim(), blockSize);
    }

    public List<ISifData> ReadData(string cardName, long[] id)
    {
      return _sifModelFileAdapter.ReadData(cardName.ToUpperInvariant().Trim(), id);
    }

    public SortedDictionary<string, ITableOfContents<int>> GetToc()
    {
      return _sifModelFileAdapter.GetToc();
    }

    public void WriteToc(StreamWriter logFile)
    {
      _sifModelFileAdapter.WriteToc(logFile);
    }

    /// <summary>
    /// Close and Dispose do the same thing.
    /// </summary>
    public void Close()
    {
      Dispose();
    }
  }
}
