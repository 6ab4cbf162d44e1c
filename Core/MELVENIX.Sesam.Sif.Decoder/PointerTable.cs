using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Contains the description of the PTAB structure and methods exposing access to this structure.
    /// Beware: The class contains some naming decisions based on understanding
    /// </summary>
    public class PointerTable : IPointerTable, IHeaderData
    {
        private long _nextPositionAtSinFile;

        #region Construction

        public PointerTable()
        {
            this.SizeOfWrittenData = 0;
            _nextPositionAtSinFile = 0;
            NSPI = 2;
        }

        /// <summary>
        /// Builds a PTAB for writing. NWALL starts equal to NGFILE, and IncrementCounts keeps the
        /// two moving together.
        /// </summary>
        public PointerTable(
          long nextPositionAtSinFile,
          long pointerToArrayOfPointers,
          int ngfile,
          int nspi = 2
        )
        {
          NAME = "PTAB    ".PadRight(8);
          NFIELD = 5;
          PointerToArrayOfPointers = pointerToArrayOfPointers;
          NGFILE = ngfile;
          NWALL = ngfile;

          _nextPositionAtSinFile = nextPositionAtSinFile;
          SizeOfWrittenData = 64;
          NumberOfBytesDecoded = 64;
          NSPI = nspi;
        }

        #endregion Construction

        #region Interface (IHeaderData)

        /// <summary>
        /// Writes start bytes, the 8-char name, three zero words, NFIELD, three zero words, IPTAB,
        /// NGFILE and NWALL. The zero words fill fields that are not used.
        /// </summary>
        public List<byte> GetHeaderData()
        {
            List<byte> enc = new List<byte>();
            List<byte> startBytes = StaticHelper.GetStartBytes();

            enc.AddRange(startBytes);
            enc.AddRange(Encoding.ASCII.GetBytes(this.NAME.PadRight(8)));
            byte[] b = BitConverter.GetBytes(0);
            enc.AddRange(b);                                        // The work address is not used

            enc.AddRange(b);                                        // The work address is not used
            enc.AddRange(b);                                        // The work address is not used

            enc.AddRange(BitConverter.GetBytes(this.NFIELD));
            enc.AddRange(b);                                        // The work address is not used

            enc.AddRange(b);                                        // The work address is not used
            enc.AddRange(b);                                        // The work address is not used
            // Address becomes the write position plus 40, and each call moves it forward again.
            _nextPositionAtSinFile = _nextPositionAtSinFile + 40;
            this.Address = _nextPositionAtSinFile;
            IPTAB = StaticHelper.GetValidConvertedAddressInverse(PointerToArrayOfPointers, "PointerTable.GetHeaderData - IPTAB", "PointerToArrayOfPointers");
            enc.AddRange(BitConverter.GetBytes(IPTAB));
            // NGFILE is written as a long with 2^32 added. For example, 3 is written as
            // 4294967299; StoreData takes the remainder to get 3 back.
            enc.AddRange(BitConverter.GetBytes(NGFILE + _ngfileModifier));
            enc.AddRange(BitConverter.GetBytes(NWALL));
            this.SizeOfWrittenData = enc.Count;
            return enc;
        }

        public int SizeOfWrittenData { get; private set; }

        public long Address { get; private set; }

        #endregion Interface (ISinHeader)


        /// <summary>
        /// Reads a fixed 64 bytes at the table pointer from the results header. oldPtab selects the
        /// layout with 4-byte counts.
        /// </summary>
        public void Create(ref Stream sinFileStream, IResultsHeader result, int nspi, bool oldPtab)
        {
            NSPI = nspi;
            byte[] bytes = new byte[64];
            long pos = result.PointerToPointerTableForThisSuperElement;

            sinFileStream.Seek(pos, SeekOrigin.Begin);
            sinFileStream.Read(bytes, 0, bytes.Length);
            if (oldPtab)
            {
                this.StoreDataForUpdatePtab(ref bytes);
            }
            else
            {
                this.StoreData(ref bytes);
            }
        }


        public void IncrementCounts()
        {
            NGFILE += 1;
            NWALL += 1;
        }

        #region Computations

        /// <summary>
        /// 2^32, added to NGFILE when writing and removed by modulo when reading.
        /// </summary>
        private const long _ngfileModifier = 4294967296L;

        #endregion Computations

        #region VarsBytesAreCardReadFrom

        public long NGFILE { get; private set; } // Number of pointers in the pointer array.

        public long IPTAB { get; set; }

        public long PointerToArrayOfPointers { get; set; }

        public string NAME { get; private set; }
        public int NFIELD { get; private set; } // Number of decoded values. A "normal" PTAB contains 5 fields.
        public long NWALL { get; private set; } // >= number of pointers in the array

        #endregion VarsBytesAreCardReadFrom

        #region Computed

        public int NumberOfBytesDecoded { get; private set; }

        private int NSPI { get; set; }

        #endregion Computed

        /// <summary>
        /// An older 8-byte-pointer PTAB in which NGFILE and NWALL are 4 bytes each. The decoded
        /// length is 4+8+12+4+12+8+4+4 = 56. Only NSPI 2 is accepted.
        /// </summary>
        private void StoreDataForUpdatePtab(ref byte[] inputDataBytes)
        {
            int bytePos = 0;

            //
            // Decoding of structure is according to documentation SESAM-02025-401 section B.2.3.3
            //

            if (this.NSPI == 2)
            {
                bytePos = bytePos + 4;
                NAME = CoreDefinitions.GetStringFromByteArray(inputDataBytes, bytePos, 8);
                bytePos = bytePos + 8;

                // Field 3-5 are not used as of June 2015.
                bytePos = bytePos + 12;

                NFIELD = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;

                // Field 7-9 are not used as of June 2015.
                bytePos = bytePos + 12;

                IPTAB = BitConverter.ToInt64(inputDataBytes, bytePos);
                bytePos = bytePos + 8;
                PointerToArrayOfPointers = StaticHelper.GetConvertedAddress(IPTAB);

                NGFILE = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;

                NWALL = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;

                this.NumberOfBytesDecoded = bytePos;
            }
            else
            {
                throw new ArgumentException("PointerTable.StoreDataForUpdatePtab -- Unknown NSPI = " + this.NSPI.ToString(CultureInfo.InvariantCulture));
            }
        }

        // 4 Fill in the SinPointerTable attributes, from input bytes =========================

        private void StoreData(ref byte[] inputDataBytes)
        {
            int bytePos = 0;

            // NSPI = Number of single precision items
            if (this.NSPI == 2)
            {
                // DATXT = word array with content 'DZ000RSDZ000002' for SIN files
                // DATXT does not seem to be decoded, nor checked
                bytePos = bytePos + 4; // DATXT, four bytes skipped

                NAME = CoreDefinitions.GetStringFromByteArray(inputDataBytes, bytePos, 8); // 8 chars
                bytePos = bytePos + 8; // 8 bytes
                // Field 3-5 are not used as of June 2015. NAME2 SIZE2 NBLOCK are not decoded.
                bytePos = bytePos + 12; // NAME2SIZE2NBLOCK 12 bytes skipped

                NFIELD = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;

                // Field 7-9 are not used as of June 2015.
                bytePos = bytePos + 12; // IFIMAX, NGFIL IDUMMY  12 bytes skipped

                IPTAB = BitConverter.ToInt64(inputDataBytes, bytePos);
                bytePos = bytePos + 8; // IPTAB (pointer 64 bit) 8 bytes
                PointerToArrayOfPointers = StaticHelper.GetConvertedAddress(IPTAB);

                // Strips the 2^32 that GetHeaderData adds; see _ngfileModifier.
                NGFILE = BitConverter.ToInt64(inputDataBytes, bytePos) % _ngfileModifier;
                bytePos = bytePos + 8;

                NWALL = BitConverter.ToInt64(inputDataBytes, bytePos); // NWALL, 8 bytes
                bytePos = bytePos + 8;

                this.NumberOfBytesDecoded = bytePos;
                return;
            }

            // NSPI == 1 during transition from old to new model.
            if (this.NSPI == 1)
            {
                NAME = CoreDefinitions.GetStringFromByteArray(inputDataBytes, bytePos, 8);
                bytePos = bytePos + 8;

                NFIELD = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 8;

                IPTAB = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;
                PointerToArrayOfPointers = StaticHelper.GetConvertedAddress32(IPTAB);

                NGFILE = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;

                NWALL = BitConverter.ToInt32(inputDataBytes, bytePos);
                bytePos = bytePos + 4;

                this.NumberOfBytesDecoded = bytePos;
                return;
            }

            throw new ArgumentException("PointerTable.StoreData -- Unknown NSPI = " + this.NSPI.ToString(CultureInfo.InvariantCulture));
        }

    }


    /// <summary>
    /// Interface class for all the array of pointers into the binary file.
    /// Each pointer table array has a pointer to it from the norsam area.
    /// </summary>
    public class PointerTableAdmin : IPointerTableAdmin
    {
        public List<IPointerTableArray> PointerTableArrays { get; protected set; }

        protected List<IPointerTable> PointerTables { get; set; }

    }

}
