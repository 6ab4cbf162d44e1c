namespace MELVENIX.Sesam.SifApi.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Writes cards by card name into a model file, and exports it as SIF text.
    /// </summary>
    public interface ISifDataWriter : IDisposable
    {
        long[] GetTabDimensions(string name);
        bool CreateTab(string name, long[] tabRef, long assumedCount = 0);
        bool Write(string name, double[] sifVal, bool shiftRight);
        bool Write(string name, double[] sifVal);
        bool WriteData(string name, List<ISifData> listOfData);
        bool WriteText(string name, long dataTypeIndex, List<string> sifText);
        bool WriteDate(string programName, string programVersion, string programReleaseDate);
        bool WriteSifFile(string filename);
        bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize = 10000);
        void Close();
    }
}
