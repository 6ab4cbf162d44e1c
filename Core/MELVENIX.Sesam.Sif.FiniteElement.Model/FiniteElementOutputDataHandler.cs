/*
 * Writes SIF output by passing each ISifDataWriter call to a writer that
 * SifFileWriterAdapterFactory creates for the given name. The exception is the reader-to-file
 * overload, which calls SinWriter.WriteSifFile directly. Dispose only calls Close, so a using
 * block closes the wrapped writer.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public class FiniteElementOutputDataHandler : ISifDataWriter, IDisposable
{
    public FiniteElementOutputDataHandler(string sinName)
    {
        _sinWriter = SifFileWriterAdapterFactory.Create(sinName);
    }

    public long[] GetTabDimensions(string name)
    {
        return _sinWriter.GetTabDimensions(name);
    }

    public bool CreateTab(string name, long[] tabRef, long assumedCount)
    {
        return _sinWriter.CreateTab(name, tabRef, assumedCount);
    }

    public bool Write(string name, double[] sifVal, bool shiftRight)
    {
        return _sinWriter.Write(name, sifVal, shiftRight);
    }

    public bool WriteData(string name, List<ISifData> listOfData)
    {
        return _sinWriter.WriteData(name, listOfData);
    }

    /// <summary>
    /// Same as the three-argument Write with shiftRight set to false.
    /// </summary>
    public bool Write(string name, double[] sifVal)
    {
        return _sinWriter.Write(name, sifVal, false);
    }

    public bool WriteText(string name, long iref, List<string> sifText)
    {
        return _sinWriter.WriteText(name, iref, sifText);
    }

    public bool WriteDate(string programName, string programVersion, string programReleaseDate)
    {
        return _sinWriter.WriteDate(programName, programVersion, programReleaseDate);
    }

    public bool WriteSifFile(string filename)
    {
        return _sinWriter.WriteSifFile(filename);
    }

    public bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize = 10000)
    {
        // Goes to SinWriter.WriteSifFile rather than to the wrapped writer, passing blockSize
        // through with a default of 10000.
        return SinWriter.WriteSifFile(sifDataReader, filename, blockSize);
    }

    public void Close()
    {
        // The null-conditional call makes Close do nothing if the factory returned no writer.
        _sinWriter?.Close();
    }

    public void Dispose()
    {
        Close();
    }

    private readonly ISifDataWriter _sinWriter;
}
