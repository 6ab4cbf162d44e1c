using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// This class contain IREF bytes that is followed by array of pointers read
    /// from the SIN data file.
    /// </summary>
    public class PointerTableArray : IPointerTableArray
    {
        #region Interface (IReadable)

        /// <summary>
        /// Decoding of structure is according to documentation SESAM-02025-401 section B.2.3.2
        /// </summary>
        public void Create(ref Stream sinFileStream, IPointerTable pointerTable, int nspi)
        {
            NSPI = nspi;
            long pos = pointerTable.PointerToArrayOfPointers;

            if(NSPI == 2)
            {
              StoreData(GetValidNumberOfDataGroups(pointerTable.NGFILE, pos, 8, sinFileStream), sinFileStream);
            }
            else if (NSPI == 1)
            {
              StoreData32(GetValidNumberOfDataGroups(pointerTable.NGFILE, pos, 4, sinFileStream), sinFileStream);
            }
            else
            {
              throw new ArgumentException("PointerTableArray.Create -- Unknown NSPI = " + NSPI.ToString(CultureInfo.InvariantCulture));
            }
        }


        /// <summary>
        /// NGFILE must fit in the bytes left after pos and must not overflow the buffer size. For
        /// example, with 8-byte pointers and 80 bytes available, NGFILE must be below 10, which
        /// leaves room for the leading IREF.
        /// </summary>
        private static int GetValidNumberOfDataGroups(long ngfile, long pos, int bytesPerPointer, Stream sinFileStream)
        {
            long available = sinFileStream.Length - pos;
            if (ngfile < 0 || pos < 0 || available < 0 ||
                ngfile >= available / bytesPerPointer ||
                ngfile >= int.MaxValue / bytesPerPointer)
            {
                throw new ArgumentException("PointerTableArray.Create -- Invalid NGFILE = " + ngfile.ToString(CultureInfo.InvariantCulture));
            }
            sinFileStream.Seek(pos, SeekOrigin.Begin);
            return (int)ngfile;
        }

        private void StoreData(int numberOfDataGroups, Stream sinFileStream)
        {
            // Reads one extra slot for IREF ahead of the NGFILE pointers.
            byte[] inputDataBytes = new byte[(numberOfDataGroups + 1) * 8];
            sinFileStream.Read(inputDataBytes, 0, (numberOfDataGroups + 1) * 8);

            int bytePos = 0;

            // The first value in the PTAB array is an '*IREF' that is used by NRSL - Sestra does not use it.
            IREF = BitConverter.ToInt64(inputDataBytes, bytePos);

            PointerTableRecordArray = new List<long>();
            for (int index = 0; index < numberOfDataGroups; index++ )
            {
                bytePos = bytePos + 8;

                // Verbatim documentation:
                // Pekere til integerposisjon (1-regel). Disse tabellene brukes av NRSL.
                // SESTRA bruker absolutte pekere til posisjoner i SIN-fila.
                long pointerToFileAddress = BitConverter.ToInt64(inputDataBytes, bytePos);
                // Zero or negative pointers are skipped, so the list can be shorter than NGFILE
                // and indexes do not line up with slots.
                if (pointerToFileAddress > 0)
                {
                    long convertedAddress = StaticHelper.GetConvertedAddress(pointerToFileAddress);
                    this.PointerTableRecordArray.Add(convertedAddress);
                }
            }

            // Counts the last slot that was read; the total is (NGFILE + 1) * 8.
            bytePos = bytePos + 8;
            this.NumberOfBytesDecoded = bytePos;
        }

        private void StoreData32(int numberOfDataGroups, Stream sinFileStream)
        {
          byte[] inputDataBytes = new byte[(numberOfDataGroups + 1) * 4];
          sinFileStream.Read(inputDataBytes, 0, (numberOfDataGroups + 1) * 4);

          int bytePos = 0;

          // The first value in the PTAB array is an '*IREF' that is used by NRSL - Sestra does not use it.
          IREF = BitConverter.ToInt32(inputDataBytes, bytePos);

          PointerTableRecordArray = new List<long>();
          for (int index = 0; index < numberOfDataGroups; index++)
          {
            bytePos = bytePos + 4;

            // Verbatim documentation:
            // Pekere til integerposisjon (1-regel). Disse tabellene brukes av NRSL.
            // SESTRA bruker absolutte pekere til posisjoner i SIN-fila.
            int pointerToFileAddress = BitConverter.ToInt32(inputDataBytes, bytePos);
            if (pointerToFileAddress > 0)
            {
              long convertedAddress = StaticHelper.GetConvertedAddress32(pointerToFileAddress);
              this.PointerTableRecordArray.Add(convertedAddress);
            }
          }

          // The total is (NGFILE + 1) * 4.
          bytePos = bytePos + 4;
          this.NumberOfBytesDecoded = bytePos;
        }

        #endregion Interface (IReadable)

        #region VarsBytesAreCardReadFrom

        public long IREF { get; private set; }

        #endregion VarsBytesAreCardReadFrom

        #region Computed

        public int NumberOfBytesDecoded { get; private set; }

        // Addresses pointing to the file's data records
        public List<long> PointerTableRecordArray { get; private set; }

        private int NSPI { get; set; }

        #endregion Computed
    }

    /// <summary>
    /// Factory class
    /// </summary>
    public static class PointerTableFactory
    {
        public static IPointerTable CreateReader()
        {
            return new PointerTable();
        }

        public static IHeaderData CreateWriter(long nextPositionAtSinFile, long pointerToArrayOfPointers)
        {
            return new PointerTable(nextPositionAtSinFile, pointerToArrayOfPointers, 0); 
        }

        public static IHeaderData CreateWriter(long nextPositionAtSinFile, long pointerToArrayOfPointers, int ngfile)
        {
            return new PointerTable(nextPositionAtSinFile,
                                    pointerToArrayOfPointers,
                                    ngfile); 
        }
    }
}
