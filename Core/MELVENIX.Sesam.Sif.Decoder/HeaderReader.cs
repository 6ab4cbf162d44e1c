/*
 * Reads the header area of a SIN file and decodes its records. GetSinHeader pulls bytes from the
 * stream until the IEND record and its content have been consumed. It keeps both the bytes and a
 * string with one character per byte, so a name found in the string gives the record's byte
 * offset. DecodeSinHeader then decodes the NORSAM record and every RESULTS record from that area,
 * passing NORSAM's NSPI to each results header, and keeps the raw area for later use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class HeaderReader : HeaderAdmin, IHeaderReader
    {
        public bool ResultsFound { get; private set; }
        public byte[] HeaderAreaBytes { get; private set; }
        public string HeaderAreaString { get; private set; }
        public int NSPI { get; private set; }

        /// <summary>
        /// Returns GetSinHeader's status. On 3 nothing is decoded, and the properties keep whatever
        /// values they held before.
        /// </summary>
        public int DecodeSinHeader(ref Stream sinFileStream)
        {
            string headerAreaString = string.Empty;
            int headerStatus = GetSinHeader(ref sinFileStream, ref headerAreaString, out byte[] headerAreaBytes);
            if (headerStatus == 0)
            {
                Norsam = new NorsamHeader();
                // NORSAM must be decoded before the results headers, because they take its NSPI.
                GetHeader(ref headerAreaString, ref headerAreaBytes, Norsam);

                Results = [];
                ResultsFound = GetResultHeader(ref headerAreaString, ref headerAreaBytes, Results, Norsam.NSPI);
                HeaderAreaBytes = headerAreaBytes;
                HeaderAreaString = headerAreaString;
                NSPI = Norsam.NSPI;
            }

            return headerStatus;
        }

        /// <summary>
        /// Decodes the first record whose 8-character name appears in the area; if the name is
        /// absent, t is left untouched. The match index serves as the byte offset because the
        /// string was built one character per byte.
        /// </summary>
        public static void GetHeader<T>(ref string headerAreaString, ref byte[] headerAreaBytes, T t) where T : IBaseHeader
        {
            if (!headerAreaString.Contains(t.Name))
                return;

            int index = headerAreaString.IndexOf(t.Name, StringComparison.Ordinal);
            if (index <= -1)
                return;

            t.Create(ref headerAreaBytes, index);
        }
        /// <summary>
        /// Returns true when at least one RESULTS record exists. Each iteration searches from just
        /// past the previous match, so with records at offsets 100 and 400 the second search starts
        /// at 108 and finds 400. The regex only supplies the count.
        /// </summary>
        public static bool GetResultHeader(ref string headerAreaString, ref byte[] headerAreaBytes, ICollection<IResultsHeader> results, int NSPI)
        {
            bool found = false;
            if (headerAreaString.Contains("RESULTS "))
            {
                found = true;
                int start = 0;

                MatchCollection myMatches = Regex.Matches(headerAreaString, "RESULTS ");
                for (int i = 0; i < myMatches.Count; i++)
                {
                    int index = headerAreaString.IndexOf("RESULTS ", start, StringComparison.Ordinal);
                    results.Add(new ResultsHeader(index, ref headerAreaBytes, NSPI));
                    start = index + "RESULTS ".Length;
                }
            }

            return found;
        }

        /// <summary>
        /// Reads the SIF file header part. Returns 0 when the end of the header was found, otherwise 3.
        /// </summary>
        public static int GetSinHeader(ref Stream sinFileStream, ref string headerAreaString, out byte[] headerAreaBytes)
        {
            var headerAreaByteList = new List<byte>();

            byte[] buffer = new byte[1];
            bool headerEndsAfterThisByte = true;
            // Read byte-by-byte until reach the end of header; IEND and then the 4 bytes telling the length of IEND content.
            while (headerEndsAfterThisByte && headerAreaByteList.Count < sinFileStream.Length)
            {
                sinFileStream.Read(buffer, 0, 1);
                headerAreaByteList.Add(buffer[0]);
                headerAreaString += (char)buffer[0];

                if (headerAreaString.Contains("IEND    "))
                {
                    headerEndsAfterThisByte = false;
                    // After the IEND name follows the NFIELD of the IEND record (the number of 4 byte words it holds).
                    byte[] numberOfBytes = new byte[4];
                    // The NFIELD word of IEND counts itself, so NFIELD - 1 further words follow;
                    // for NFIELD 5 that is 16 bytes.
                    sinFileStream.Read(numberOfBytes, 0, 4);
                    int NFIELD = BitConverter.ToInt32(numberOfBytes, 0);
                    // Add the previously read 4 bytes
                    for (int i = 0; i < 4; i++)
                    {
                        headerAreaByteList.Add(numberOfBytes[i]);
                        headerAreaString += (char)numberOfBytes[i];
                    }

                    // Read the number of bytes in the IEND content (might be a number greater than 0)
                    if (NFIELD > 1)
                    {
                        // Clamping to the bytes left in the stream keeps a large or corrupt NFIELD
                        // from reading or allocating beyond the end of the file.
                        long availableBytes = Math.Max(0L, sinFileStream.Length - sinFileStream.Position);
                        int remainingToRead = (int)Math.Min(((long)NFIELD - 1) * 4, availableBytes);
                        byte[] iendDataBytes = new byte[remainingToRead];
                        sinFileStream.Read(iendDataBytes, 0, remainingToRead);
                        for (int i = 0; i < remainingToRead; i++)
                        {
                            headerAreaByteList.Add(iendDataBytes[i]);
                            headerAreaString += (char)iendDataBytes[i];
                        }
                    }
                }
            }

            // The bytes are returned even when IEND was not found.
            headerAreaBytes = [.. headerAreaByteList];
            if (headerEndsAfterThisByte)
                return 3;

            return 0;
        }
    }
}
