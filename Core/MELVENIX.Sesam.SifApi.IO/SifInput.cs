/*
 * Wraps a Sif data reader that is created and loaded in the constructor, then serves records by
 * name, either all at once or by an identifier of one to three parts. Each lookup first writes the
 * identifier into a shared three-slot address buffer, filling unused slots with -1, and then
 * passes that buffer to the reader. Numeric results are re-wrapped through SifDataFactory; text
 * results come back as the reader returns them. Dispose releases the wrapped reader.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.IO;

public class SifInput : ISifInput
{
    private readonly ISifDataReader _sifDataReader;
    /// <summary>
    /// Reused by every lookup on this instance; SetAddress overwrites all three slots each time, so
    /// no stale parts remain.
    /// </summary>
    private readonly long[] address;

    public SifInput(string userTempFolder, string modelName)
    {
        _sifDataReader = SesamDataFactory.CreateReader(userTempFolder, modelName);
        // Keeps the result of building the model for callers to inspect; the constructor does not
        // act on it.
        Diagnostic = _sifDataReader.CreateModel();
        address = new long[3];
    }

    public int Diagnostic { get; }

    public List<ISifData> ReadAllData(string name)
    {
        // SetFirstTimeReadAll is called before ReadAll, the same order SubmodelLibrary uses.
        _sifDataReader.SetFirstTimeReadAll(name);
        return _sifDataReader.ReadAll(name, 10000L).Select(sifData => SifDataFactory.Create(sifData.Ident, sifData.ResizeAndShiftLefttIfNeeded())).ToList();
    }

    public List<ISifData> ReadData(string name, params int[] id)
    {
        SetAddress(id);
        return _sifDataReader.ReadData(name, address).Select(sifData =>
            SifDataFactory.Create(sifData.Ident, sifData.ResizeAndShiftLefttIfNeeded())).ToList();
    }

    /// <summary>
    /// Maps one, two or three ids into the buffer: {5} gives {5, -1, -1} and {5, 2} gives {5, 2,
    /// -1}. Zero ids, or more than three, throw.
    /// </summary>
    private void SetAddress(int[] id)
    {
        if (id.Length == 1)
        {
            address[0] = id[0];
            address[1] = -1;
            address[2] = -1;
        }
        else if (id.Length == 2)
        {
            address[0] = id[0];
            address[1] = id[1];
            address[2] = -1;
        }
        else if (id.Length == 3)
        {
            address[0] = id[0];
            address[1] = id[1];
            address[2] = id[2];
        }
        else
            throw new ApplicationException("SifInput.ReadData -- illegal identifier(s).");
    }

    public List<ISifData> ReadTextData(string name, params int[] id)
    {
        SetAddress(id);
        return _sifDataReader.ReadText(name, address);
    }

    public string ReadText(string name, params int[] id)
    {
        SetAddress(id);
        // The out argument always replaces this value, so the initial empty string is never
        // returned.
        var result = string.Empty;
        _sifDataReader.ReadText(name, address, out result);
        return result;
    }

    public long GetCount(string name)
    {
        return _sifDataReader.GetCount(name);
    }

    public void Dispose()
    {
        _sifDataReader.Dispose();
    }

}
