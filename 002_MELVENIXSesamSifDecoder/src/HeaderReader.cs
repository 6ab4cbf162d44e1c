/*
 * Pulls the header area out of a SIN file stream and decodes the headers in it. GetSinHeader reads
 * byte by byte until the IEND header and its fields are consumed. It builds a byte array and a
 * parallel string with one character per byte, so a string index is also a byte offset.
 * DecodeSinHeader then finds the NORSAM header and every results header by name in that string,
 * and each decodes itself from the bytes at that offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public class HeaderReader : HeaderAdmin, IHeaderReader
{
    public bool ResultsFound { get; private set; }
    public byte[] HeaderAreaBytes { get; private set; }
    public string HeaderAreaString { get; private set; }
    //
    // Properties from NorsamHeader
    //
    public int NSPI { get; private set; }

    public int DecodeSinHeader(ref Stream sinFileStream)
    {
        string headerAreaString = string.Empty;
        // Result 0 means IEND was found; 3 means the stream ended first, and then no property is
        // changed.
        int sinHeaderResultCode = GetSinHeader(ref sinFileStream, ref headerAreaString, out byte[] headerAreaBytes);
        if (sinHeaderResultCode == 0)
        {
            // Header
            Norsam = new NorsamHeader();
            GetHeader(ref headerAreaString, ref headerAreaBytes, Norsam);
            Results = new List<IResultsHeader>();
            // Results are decoded after NORSAM because each is built with its NSPI.
            ResultsFound = GetResultHeader(ref headerAreaString, ref headerAreaBytes, Results, Norsam.NSPI);
            HeaderAreaBytes = headerAreaBytes;
            HeaderAreaString = headerAreaString;
            NSPI = Norsam.NSPI;
        }
        return sinHeaderResultCode;
    }

    public static void GetHeader<T>(ref string headerAreaString, ref byte[] headerAreaBytes, T t) where T : IBaseHeader
    {
        // The header is left undecoded when its name is absent; otherwise its first occurrence is
        // used.
        if (!headerAreaString.Contains(t.Name)) return;
        int start = headerAreaString.IndexOf(t.Name, StringComparison.Ordinal);
        if (start <= -1) return;
        t.Create(ref headerAreaBytes, start);
    }

    public static bool GetResultHeader(ref string headerAreaString, ref byte[] headerAreaBytes, ICollection<IResultsHeader> results, int NSPI)
    {
        if (!headerAreaString.Contains(CoreDefinitions.SifHeaderResults))
            return false;

        int pos = 0;
        // Regex.Matches only supplies the count. Each pass then finds the next occurrence with
        // IndexOf, searching past the previous name. Example: two occurrences give two
        // ResultsHeader objects, built at the first and second offsets.
        MatchCollection mc = Regex.Matches(headerAreaString, CoreDefinitions.SifHeaderResults);
        for (int i = 0; i < mc.Count; i++)
        {
            int start = headerAreaString.IndexOf(CoreDefinitions.SifHeaderResults, pos, StringComparison.Ordinal);
            results.Add(new ResultsHeader(start, ref headerAreaBytes, NSPI));
            pos = start + CoreDefinitions.SifHeaderResults.Length;
        }
        // True whenever the name occurs at least once.
        return true;
    }

    public static int GetSinHeader(ref Stream sinFileStream, ref string headerAreaString, out byte[] headerAreaBytes)
    {
        List<byte> sinHeaderArea = new List<byte>();
        byte[] b = new byte[CoreDefinitions.One];
        // Reads from the stream's current position and stops when IEND is seen or when as many
        // bytes as the stream's length have been collected.
        bool searching = true;
        //Find end of header
        while (searching && sinHeaderArea.Count < sinFileStream.Length)
        {
            sinFileStream.Read(b, 0, CoreDefinitions.One);
            sinHeaderArea.Add(b[0]);
            headerAreaString += ((char)b[0]).ToString();
            // The whole string is searched after each byte, so the match fires on the byte that
            // completes the IEND name.
            if (headerAreaString.Contains(CoreDefinitions.SifHeaderIend))
            {
                searching = false;
                byte[] iend = new byte[CoreDefinitions.Four];
                // The word after the name is IEND's NFIELD, which counts itself.
                sinFileStream.Read(iend, 0, CoreDefinitions.Four);
                int headerEndLength = BitConverter.ToInt32(iend, 0);
                for (int i = 0; i < CoreDefinitions.Four; i++)
                {
                    sinHeaderArea.Add(iend[i]);
                    headerAreaString += ((char)iend[i]).ToString();
                }

                if (headerEndLength > CoreDefinitions.One)
                {
                    // The remaining NFIELD - 1 words are computed as long and checked against the
                    // rest of the stream and Array.MaxLength before allocating. Example: NFIELD 5
                    // reads 4 more words, IendHeader's four unused words.
                    long requestedBytes = ((long)headerEndLength - CoreDefinitions.One) * CoreDefinitions.Four;
                    if (requestedBytes > sinFileStream.Length - sinFileStream.Position || requestedBytes > Array.MaxLength)
                        throw new InvalidDataException("HeaderReader.GetSinHeader -- Invalid header end length = " + headerEndLength);
                    int longBytesToRead = (int)requestedBytes;
                    byte[] headerEnd = new byte[longBytesToRead];
                    sinFileStream.Read(headerEnd, 0, longBytesToRead);
                    for (int i = 0; i < longBytesToRead; i++)
                    {
                        sinHeaderArea.Add(headerEnd[i]);
                        headerAreaString += ((char)headerEnd[i]).ToString();
                    }
                }
            }
        }

        headerAreaBytes = sinHeaderArea.ToArray();
        // headerAreaBytes holds whatever was read, even when IEND was not found.
        return searching ? 3 : 0;
    }
}
