/*
 * Writes a file from data types. Dimensions are registered per iref and name, and headers are
 * built, either generally or for one super element reference, and then written. Pointer tables are
 * written, then values, text lists or whole ISifDataReader models. The writer exposes its stream
 * and file name.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;
    using System.IO;

    public interface ISinWriter
    {
        void AddDataTypeDimension(int iref, string name, long count, int firstDimension, int secndDimension, int thirdDimension, bool standardUsage);
        /// <summary>
        /// Returns the stored dimension for the same iref and name that AddDataTypeDimension
        /// registered.
        /// </summary>
        long[] GetDataTypeDimension(int iref, string name);
        void BuildHeader();
        void BuildHeader(int superElementReference);
        void WriteHeader();
        void WritePointerTableAll();
        void WritePointerTable();
        void WriteDataType(int iref, string name, double[] sifVal, bool shiftRight);
        void WriteTextDate(int iref, string name, long dataTypeIndex, List<string> sifText);
        void WriteTdText(int iref, string name, long dataTypeIndex, List<string> sifText);
        void WriteListOfDataTypes(int iref, string name, List<ISifData> listOfData);
        /// <summary>
        /// Unlike the other write methods, this returns a bool for callers to check.
        /// </summary>
        bool WriteSifFile(int iref, string filename);
        void WriteDataTypes(ISifDataReader model);

        void WriteDataGroupTables();
        Stream FileStream { get; }
        string FileName { get; set; }
        void Close();
    }
}
