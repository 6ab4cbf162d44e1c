/*
 * Wraps one model file for reading cards in sequence and picks how to open it from the file type.
 * SIF and SIU files get a card reader. A SIN file is only opened as a shared read-only stream
 * exposed through SinFileStream. ReadCard and EndOfFile forward to the chosen reader; for SIN they
 * return null and true. Close and Dispose share one shutdown path.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public class SifModelReader : ISifModelReader
  {
    private readonly ISifReader _sifReader;
    private readonly SiuReader _siuReader;
    private readonly SifFileType _modelFileType;
    /// <summary>
    /// Set true once the file is opened; Dispose clears it under a lock, so the per-type close runs
    /// at most once.
    /// </summary>
    private bool _isNotClosed;

    public SifModelReader(FileInfo modelFileInfo, SifFileType modelFileType = SifFileType.SIF)
    {
      // An invalid name throws before any stream is opened, and an unknown type throws
      // NotImplementedException.
      if (FileHelper.IsFileNameValid(modelFileInfo.FullName))
      {
        _isNotClosed = true;
        _modelFileType = modelFileType;
        switch (_modelFileType)
        {
          case SifFileType.SIF:
            _sifReader = new SifReader(new StreamReader(modelFileInfo.FullName).BaseStream);
            break;
          case SifFileType.SIN:
            // FileShare.Read lets others open the file for reading while this stream is open.
            SinFileStream = new FileStream(modelFileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
            break;
          case SifFileType.SIU:
            _siuReader = new SiuReader(new StreamReader(modelFileInfo.FullName).BaseStream);
            break;
          default:
            throw new NotImplementedException("SifModelReader -- Unknown SIF File Type = " + modelFileType.ToString());
        }
      }
      else
      {
        throw new Exception("SifModelReader -- Invalid file name = " + modelFileInfo.Name.ToString(CultureInfo.InvariantCulture));
      }
    }

    public ISifData ReadCard()
    {
      switch (_modelFileType)
      {
        case SifFileType.SIF:
          return _sifReader.ReadCard();
        case SifFileType.SIU:
          return _siuReader.ReadCard();
        default:
          return null;
      }
    }

    public bool EndOfFile
    {
      get
      {
        switch (_modelFileType)
        {
          case SifFileType.SIF:
            return _sifReader.EndOfFile;
          case SifFileType.SIU:
            return _siuReader.EndOfFile();
          default:
            return true;
        }
      }
    }

    public void Close()
    {
      Dispose();
    }

    public void Dispose()
    {
      lock (this)
      {
        if (_isNotClosed)
        {
          _isNotClosed = false;
          switch (_modelFileType)
          {
            case SifFileType.SIF:
              _sifReader?.Close();
              break;
            case SifFileType.SIN:
              SinFileStream?.Close();
              break;
            case SifFileType.SIU:
              _siuReader?.Close();
              break;
          }
        }
      }
      // These disposals run outside the lock and the flag check, so they run on every Dispose
      // call.
      _siuReader?.Dispose();
      SinFileStream?.Dispose();
    }

    public Stream SinFileStream { get; }
  }
}
