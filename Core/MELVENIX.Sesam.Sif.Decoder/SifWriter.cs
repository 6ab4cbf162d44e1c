/*
 * Writes SIF cards as fixed-column text through the inherited StreamWriter. The ISifData overload
 * routes each card by its ident to the text-card, Td-card or numeric writer. The list, float and
 * SIN overloads all end in the array overloads, which put an 8-column id field before up to four
 * formatted values per line. Text cards follow their numeric line with text lines fitted to 72
 * columns, while Td cards decode name and comment line counts and widths from their values.
 * WriteMatrix writes column-major data row by row with no id field, and WriteIend emits the
 * closing IEND card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class SifWriter : StreamWriter, ISifWriter
    {
        public SifWriter(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// skipFirstEntry reaches only the text and numeric writers; Td cards always build their
        /// own four-value line and ignore it.
        /// </summary>
        public void WriteCard(ISifData card, bool skipFirstEntry = false)
        {
            if (CoreDefinitions.IsSifBasicTextDataType(card.Ident))
            {
                WriteTextCard(card.Ident, card.TextList, card.Data, skipFirstEntry);
                return;
            }

            if (CoreDefinitions.IsSifTdTextDataType(card.Ident))
            {
                WriteTdCard(card.Ident, card.TextList, card.Data);
                return;
            }

            WriteCard(card.Ident, card.Data, skipFirstEntry);
        }

        public void WriteCard(string id, IEnumerable<double> values, bool skipFirstEntry=false)
        {
            WriteCard(id, values.ToArray(), skipFirstEntry);
        }

        public void WriteCard(string id, IEnumerable<float> values, bool skipFirstEntry = false)
        {
            WriteCard(id, values.ToArray(), skipFirstEntry);
        }

        /// <summary>
        /// The line count n is (Length - firstValueIndex - 1) / 4 + 1. Nine values give 3 lines
        /// holding 4, 4 and 1 values, and with skipFirstEntry they give 2 lines holding indices 1-4
        /// and 5-8. An empty array still gives n = 1, because -1 / 4 truncates to 0, so the id is
        /// written alone.
        /// </summary>
        public void WriteCard(string id, double[] values, bool skipFirstEntry=false)
        {
            bool iendCardIsWritten = id == "IEND";
            var firstValueIndex = skipFirstEntry == true ? 1 : 0;
            for (int n = (values.Length-firstValueIndex - 1) / 4 + 1, i = 0; i < n; i++)
            {
                Write(id.PadRight(8));
                // Clearing id makes every continuation line start with eight blanks instead of
                // repeating the id.
                if (i == 0)
                    id = string.Empty;

                int e = i * 4 + firstValueIndex;

                for (int j = 0; j < 4; j++)
                {
                    int f = e + j;

                    if (f >= values.Length)
                        break;

                    Write(SifDoubleFormatter.Format(values[f]));
                }
                // The last line of an IEND card gets no line break, so nothing follows it in the
                // output.
                if (iendCardIsWritten && i == n - 1)
                    break;
                WriteLine();
            }
        }

        /// <summary>
        /// Uses the same layout, line count and IEND handling as the double[] overload.
        /// </summary>
        public void WriteCard(string id, float[] values, bool skipFirstEntry=false)
        {
            bool iendCardIsWritten = id == "IEND";
            var firstValueIndex = skipFirstEntry == true ? 1 : 0;
            for (int n = (values.Length-firstValueIndex - 1) / 4 + 1, i = 0; i < n; i++)
            {
                Write(id.PadRight(8));
                if (i == 0)
                    id = string.Empty;

                int e = i * 4 + firstValueIndex;

                for (int j = 0; j < 4; j++)
                {
                    int f = e + j;

                    if (f >= values.Length)
                        break;

                    Write(SifDoubleFormatter.Format(values[f]));
                }
                if (iendCardIsWritten && i == n - 1)
                    break;
                WriteLine();
            }
        }

        public void WriteMatrix(int nRows, int nCols, params double[] values)
        {
            for (int e = (values.Length - 1) / nCols + 1, i = 0; i < e; i++)
            {
                for (int j = 0; j < nCols; j++)
                {
                    if (i * nCols + j >= values.Length)
                        break;

                    var value = values[Index(nRows, i, j)];

                    Write(SifDoubleFormatter.Format(value));
                }

                if (i == e - 1)
                    break;

                WriteLine();
            }
        }

        public void WriteTextCard(string id, List<string> text, double[] values, bool skipFirstEntry)
        {
            WriteCard(id, values, skipFirstEntry);

            foreach (var line in text.Where(line => line.Length > 0))
            {
                // A line whose first eight characters are blank keeps its layout. Any other line
                // has its leading spaces trimmed and is shifted right past an eight-blank id
                // field. Both forms are padded or cut to exactly 72 characters, and empty lines
                // are skipped.
                if (string.IsNullOrWhiteSpace(line.PadRight(8).Substring(0, 8)))
                    WriteLine(line.PadRight(72).Substring(0, 72));
                else
                    WriteLine((string.Empty.PadRight(8) + line.TrimStart()).PadRight(72).Substring(0, 72));
            }
        }

        /// <summary>
        /// Needs at least four values. values[2] and values[3] each pack a line count and a width
        /// as count * 100 + width: 132 means one name line of 32 characters, and 264 means two
        /// comment lines of 64. The name is text[0], and the comment lines follow it in text.
        /// </summary>
        public void WriteTdCard(string id, List<string> text, double[] values)
        {
            //  Td cards contain textual data, what is stored in the TextList of the SifCard object and some extra integer data
            //  the the values array. The integer needs to be recast to a double type to be written out correct

            //  First more the text string one position to the right, resulting in coding of a preceding 4.0. Then coding a comment string, if any
            double[] newValues = new double[] { 4.0, values[1], values[2], values[3] };
            WriteCard(id, newValues, false);

            var xNcnam = Convert.ToInt32(values[2]);
            var nLines = xNcnam / SinDecoderLibOperation.TdTextCodingFactor;
            if (nLines == 1)
            {
                if (text.Count<1)
                    throw new ApplicationException("SifWriter.WriteTdCard - Illegal name string");

                var ncnam = xNcnam % SinDecoderLibOperation.TdTextCodingFactor;
                if (ncnam < 0 || ncnam > SinDecoderLibOperation.MaxCharacterLengthTdData)
                    throw new ApplicationException("SifWriter.WriteTdCard - Illegal ncnam = " + ncnam.ToString(System.Globalization.CultureInfo.InvariantCulture));

                //  Write name of result
                WriteLine(String.Empty.PadRight(8) + text[0].TrimStart().PadRight(ncnam));
            }

            var yNcnam = Convert.ToInt32(values[3]);
            var dLines = yNcnam / SinDecoderLibOperation.TdTextCodingFactor;
            if (dLines > 0)
            {
                // Comment lines are read from text starting at index nLines, so the name count
                // must be 0 or 1 for them to line up.
                if (nLines < 0 || nLines > 1)
                    throw new ApplicationException("SifWriter.WriteTdCard - Illegal nlnam = " + nLines.ToString(System.Globalization.CultureInfo.InvariantCulture));

                if (text.Count < (nLines + dLines))
                    throw new ApplicationException("SifWriter.WriteTdCard - Illegal list of comment string");

                var ncnam = yNcnam % SinDecoderLibOperation.TdTextCodingFactor;
                if (ncnam < 0 || ncnam > SinDecoderLibOperation.MaxCharacterLengthTdData)
                    throw new ApplicationException("SifWriter.WriteTdCard - Illegal ncnam = " + ncnam.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // Write comment/user text
                for (var next = nLines; next < nLines + dLines; next++)
                    WriteLine(String.Empty.PadRight(8) + text[next].TrimStart().PadRight(ncnam));
            }
        }

        public void WriteSinCard(string id, List<string> textData, List<float> data, bool writeFirst = true)
        {
            //  write  header
            WriteSinCard(id, data, writeFirst);

            // write detailed text for  latest card read
            foreach (var line in textData)
                WriteLine(line);
        }

        /// <summary>
        /// When writeFirst is false, data[0] is dropped. The floats are widened into a double list
        /// and written as a numeric card with nothing further skipped.
        /// </summary>
        public void WriteSinCard(string id, List<float> data, bool writeFirst = true)
        {
            var start = 1;
            if (writeFirst)
                start = 0;
            var first = new List<double>();
            for (int i = start; i < data.Count; i++)
                first.Add(data[i]);

            WriteCard(id, first, false);
        }

        public void WriteIend(int continuation = 0)
        {
            // The card carries one value, the continuation argument, and is routed through
            // WriteCard(ISifData) like any other card.
            var iend = SifDataFactory.Create("IEND");
            iend.SetData(new double[] { continuation });
            
            WriteCard(iend);
        }
        /// <summary>
        /// Gives a column-major offset: with 2 rows, row 1 column 2 maps to 1 + 2 * 2 = 5.
        /// </summary>
        private static int Index(int numberOfRows, int i, int j)
        {
            return i + numberOfRows * j;
        }
    }
}
