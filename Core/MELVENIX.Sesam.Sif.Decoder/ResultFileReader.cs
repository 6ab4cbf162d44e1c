using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder
{
    // The reader reads a result file, and have as its capability leting the user open InsideResult objects for all the contained results.
    // Usage : Get an instance of the object to be able to open and close the ResultReader object.
    // The result objects should be obtained afther the result file has been opened.
    // When the result file is closed, the info in the result objects can not be used anymore.
    //
    // if a result object is opened, that type of structure information does not change value anymore.
    //

    // - An alogrithm detail to know:
    // Knowledge - the algorithm to converte from pointer to a file address knows/assumes that
    // all pointer array pointers are ordered ascending, i.e. that the first pointer is smaller than the next one etc.
    //

    public class ResultFileReader : IResultFileReader
    {
        private FileInfo SinFileInfo { get; }

        public ResultFileReader(string resultFileName)
        {
            SinFileInfo = new FileInfo(resultFileName);
        }

        /// <summary>
        /// .FEM is read as SIU only when femOnSiu is set; otherwise it falls through to SIF. Any
        /// other extension is treated as binary SIN.
        /// </summary>
        public List<List<ISifData>> Read(bool femOnSiu = false, bool bResultReader = false)
        {
            switch (SinFileInfo.Extension.ToUpperInvariant())
            {
                case ".FEM":
                    if (femOnSiu)
                    {
                        return ReadSiu();
                    }

                    break;
                case ".SIF":
                    return ReadSif();
                case ".SIU":
                    return ReadSiu();
                default:
                    return ReadSin(bResultReader);
            }

            return ReadSif();
        }

        public List<List<ISifData>> ReadSifBasic(ISifReader reader)
        {
            var reval = new List<List<ISifData>>();
            List<ISifData> singleResult = new List<ISifData>();

            // Cards are collected from an IDENT card up to and including the IEND card. All such
            // spans go into one list.
            bool add = false;
            while (!reader.EndOfStream)
            {
                ISifData card = reader.ReadCard();
                if (card.Ident.ToUpperInvariant().PadRight(8).Contains("IDENT   "))
                {
                    add = true;
                }

                // The format is checked on every card, even outside a span, so a FORMAT card
                // changes how later cards are read.
                CheckFormat(reader, card);

                if (add)
                {
                    singleResult.Add(card);
                }
                if (card.Ident.ToUpperInvariant().PadRight(8).Contains("IEND    "))
                {
                    add = false;
                }
            }
            reval.Add(singleResult);
            return reval;
        }

        private List<List<ISifData>> ReadSif()
        {
            using (StreamReader sr = new StreamReader(SinFileInfo.FullName))
            {
                return ReadSifBasic(new SifReader(sr.BaseStream));
            }
        }

        private List<List<ISifData>> ReadSiu()
        {
            using (StreamReader sr = new StreamReader(SinFileInfo.FullName))
            {
                SiuReader reader = new SiuReader(sr.BaseStream);
                List<ISifData> referenceList = reader.ReadSiu();
                return new List<List<ISifData>> { referenceList };
            }
        }

        private List<List<ISifData>> ReadSin(bool bResultReader = false)
        {
            using (StreamReader sr = new StreamReader(SinFileInfo.FullName))
            {
                Stream sinFileStream = sr.BaseStream;

                IHeaderReader headerReader = new HeaderReader();
                headerReader.DecodeSinHeader(ref sinFileStream);

                PointerTableReader pointerTableReader = new PointerTableReader();
                IDataGroupReader dataGroupSetOfOne = new DataGroupReader();
                if (headerReader.ResultsFound)
                {
                    pointerTableReader.Create(ref sinFileStream, headerReader.Results, headerReader.NSPI);

                    dataGroupSetOfOne.Create(ref sinFileStream, pointerTableReader.PointerTableArrays, headerReader.NSPI);
                }
                // The stream is closed explicitly here, and again when the reader is disposed.
                if (headerReader.ResultsFound)
                {
                    List<List<ISifData>> reval = DataGroupTableAlgorithm.BuildSuperElementsToOneList<IDataGroupTable>(ref sinFileStream, dataGroupSetOfOne.DataGroupTables, bResultReader);
                    sinFileStream.Close();
                    return reval;
                }
                sinFileStream.Close();
                return new List<List<ISifData>>();
            }
        }

        /// <summary>
        /// Contains after padding matches the keyword anywhere in the ident, not only as an exact
        /// ident.
        /// </summary>
        private static void CheckFormat(ISifReader reader, ISifData card)
        {
            if (card.Ident.ToUpperInvariant().PadRight(8).Contains("FORMAT24"))
            {
                reader.Format = "FORMAT24";
            }
            else if (card.Ident.ToUpperInvariant().PadRight(8).Contains("FORMAT16"))
            {
                reader.Format = "FORMAT16";
            }
        }

    }

    public static class ResultFileReaderFactory 
    {
        public static IResultFileReader Create(string resultFileName) 
        {
            return new ResultFileReader(resultFileName);
        }
    }
}
