/*
 * Encodes SIF cards into the SIU binary layout on top of BinaryWriter. Each card becomes one or
 * more records. Every record is preceded by a two-byte control: its second byte is the record's
 * byte length, and its first byte is the previous record's length, or the fixed first-file byte
 * for the opening record. Data cards are cut into records of a name field plus up to four floats,
 * and text cards add line records after their data. Either stream cards with WriteCard and finish
 * with WriteLastControl, or pass a whole list to WriteSiu, which keeps its own control bytes and
 * writes the end marker itself.
 */
using System.Text;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    ///     SIU encoder
    /// </summary>
    public class SiuWriter : BinaryWriter
    {
        /// <summary>
        ///     Has not written data to the SIU file yet.
        /// </summary>
        private bool _isFirstDataTypeToBeWritten;

        /// <summary>
        ///     Controls
        /// </summary>
        private readonly byte[] _control;

        /// <summary>
        ///     Blank name field
        /// </summary>
        private readonly byte[] _blankName;


        /// <summary>
        /// Upper bound for the per-line length taken from Data[3] of a date text card; cards
        /// outside 1..72 get their data records but no text lines.
        /// </summary>
        private const int MaximalTextLengthDateText = 72;

        /// <summary>
        /// Upper bound for the line length encoded in the last two digits of a TD text card code;
        /// larger lengths skip those lines.
        /// </summary>
        private const int MaximalTextLengthTdData = 64;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="stream"></param>
        public SiuWriter(Stream stream) : base(stream)
        {
            _isFirstDataTypeToBeWritten = true;
            // Shared across streamed WriteCard calls, so the previous-length chaining carries over
            // from one card to the next.
            _control = new byte[2];
            // Eight ASCII spaces, used as the name field of continuation records.
            _blankName = new ASCIIEncoding().GetBytes(string.Empty.PadRight(8));
        }

        /// <summary>
        ///     Only materialising cards data.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="values"></param>
        public void WriteCard(string id, IEnumerable<float> values)
        {
            // Values are widened to double here and narrowed back to single when written, so
            // nothing is lost in the round trip.
            WriteCard(SifDataFactory.Create(id, values.Select(i => (double)i).ToArray()));
        }

        /// <summary>
        ///     Only materialising cards data.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="values"></param>
        public void WriteCard(string id, IEnumerable<double> values)
        {
            WriteCard(SifDataFactory.Create(id, values.ToArray()));
        }

        /// <summary>
        ///     All datacards data into one SIU file.
        /// </summary>
        /// <param name="dataType"></param>
        public void WriteCard(ISifData dataType)
        {
            //*
            //* Lock the control of the first byte
            if (_isFirstDataTypeToBeWritten)
            {
                _isFirstDataTypeToBeWritten = false;
                // Only the very first streamed record gets the file-start byte; afterwards
                // _control[0] always holds the last written length.
                _control[0] = CoreDefinitions.GetFirstByteAtSiuFile();
            }

            var cardType = CoreDefinitions.GetCardType(dataType.Ident);

            if (cardType == CoreDefinitions.CardType.DateTextCard || cardType == CoreDefinitions.CardType.TdTextCard)
            {
                WriteTextCard(_control, dataType, cardType);
            }
            else
            {
                WriteCard(_control, dataType);
            }
        }

        /// <summary>
        ///     Just write the last detector to SIU file.
        /// </summary>
        public void WriteLastControl()
        {
            _control[1] = CoreDefinitions.GetLastByteAtSiuFile();
            // The first byte still holds the length of the last record written, so the end marker
            // closes the chain.
            Write(_control);
        }

        /// <summary>
        ///     Write data cards data to SIU file
        /// </summary>
        public void WriteSiu(List<ISifData> dataTypes)
        {
            // A fresh control array, so this list is chained independently of any earlier streamed
            // WriteCard calls.
            var control = new byte[2];
            //*
            //* Lock the control of the first byte
            control[0] = CoreDefinitions.GetFirstByteAtSiuFile();

            foreach (var data in dataTypes)
            {
                var cardType = CoreDefinitions.GetCardType(data.Ident);

                if (cardType == CoreDefinitions.CardType.DateTextCard ||
                    cardType == CoreDefinitions.CardType.TdTextCard)
                {
                    WriteTextCard(control, data, cardType);
                }
                else
                {
                    WriteCard(control, data);
                }
            }

            //*
            //* Write last detector
            control[1] = CoreDefinitions.GetLastByteAtSiuFile();
            Write(control);
        }

        private void WriteTextCard(byte[] control, ISifData dataType, CoreDefinitions.CardType cardType)
        {
            // The card's numeric fields are written first; text lines follow as separate records.
            WriteCard(control, dataType);
            if (CoreDefinitions.IsSifBasicTextDataType(dataType.Ident) ||
                CoreDefinitions.IsSifTdTextDataType(dataType.Ident))
            {
                if (cardType == CoreDefinitions.CardType.DateTextCard)
                {
                    var length = (int)dataType.Data[3];
                    if (length >= 1 && length <= MaximalTextLengthDateText)
                    {
                        foreach (string textLine in dataType.TextList)
                        {
                            WriteTextData(control, LineToWrite(textLine, cardType), cardType, length);
                        }
                    }
                }
                else if (cardType == CoreDefinitions.CardType.TdTextCard)
                {
                    // The code packs lines and length as lines*100 + length, e.g. 340 gives 3
                    // lines of length 40.
                    var codeDataTypeCardDigits = (int)dataType.Data[2];
                    var numberOfLines1 = codeDataTypeCardDigits / 100;
                    if (numberOfLines1 > 0)
                    {
                        var length = codeDataTypeCardDigits % 100;
                        if (length >= 0 && length <= MaximalTextLengthTdData)
                        {
                            for (var i = 0; i < numberOfLines1; i++)
                            {
                                WriteTextData(control, LineToWrite(dataType.TextList[i], cardType), cardType, length);
                            }
                        }
                    }

                    var codeDataTypeCardTextDigits = (int)dataType.Data[3];
                    var numberOfLines2 = codeDataTypeCardTextDigits / 100;
                    if (numberOfLines2 > 0)
                    {
                        var length = codeDataTypeCardTextDigits % 100;
                        if (length >= 0 && length <= MaximalTextLengthTdData)
                        {
                            // The second block continues in TextList right after the first block's
                            // lines, e.g. indices 3 and 4 for codes 340 and 240.
                            for (var i = numberOfLines1; i < numberOfLines1 + numberOfLines2; i++)
                            {
                                WriteTextData(control, LineToWrite(dataType.TextList[i], cardType), cardType, length);
                            }
                        }
                    }
                }
            }
        }

        private static string LineToWrite(string textLine, CoreDefinitions.CardType cardType)
        {
            if (cardType == CoreDefinitions.CardType.DateTextCard)
            {
                return textLine.Trim();
            }

            // TD lines are cut at the first carriage return; a line starting with '\r' (n == 0) is
            // kept whole and only trimmed.
            var n = textLine.IndexOfAny(new[] { '\r' }, 0);
            if (n > 0)
            {
                return textLine.Substring(0, n).Trim();
            }

            return textLine.Trim();
        }

        private void WriteTextData(byte[] control, string lineToWrite, CoreDefinitions.CardType cardType, int length)
        {
            var lineInBytes = CoreDefinitions.GetTheBytes(lineToWrite, cardType, length);
            // The encoded byte count, not the requested length, becomes the record length.
            control[1] = CheckAndGetTheLineLength(lineInBytes.Length);
            Write(control);
            Write(lineInBytes);
            // Chains this record's length into the next control's first byte.
            control[0] = control[1];
        }

        /// <summary>
        ///     Write a data card with its continuation lines.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="dataType"></param>
        private void WriteCard(byte[] control, ISifData dataType)
        {
            var b = new List<byte>();
            // The name field is the ident's ASCII bytes exactly as given; no padding is added
            // here.
            BuildName(b, new ASCIIEncoding().GetBytes(dataType.Ident));

            int idx = 0;
            int noOfDatafieldsLeft = dataType.Data.Length;
            // The remainder decides zero padding of the final record, e.g. 6 fields gives mod 2
            // and two trailing zero floats.
            int noOfDatafieldsMod = noOfDatafieldsLeft % 4;

            // With no data fields nothing, not even the name, is written for the card.
            while (noOfDatafieldsLeft > 0)
            {
                for (var i = 0; i < 4; i++)
                {
                    // Each field is stored as a 4-byte single, so double precision beyond float is
                    // lost.
                    b.AddRange(BitConverter.GetBytes(Convert.ToSingle(dataType.Data[idx++])));
                    noOfDatafieldsLeft--;
                    if (noOfDatafieldsLeft <= 0)
                    {
                        if (noOfDatafieldsMod == 0)
                        {
                            break;
                        }

                        //**
                        //* Fill out the last length sif data field card with 0s
                        for (var j = 0; j < 4 - noOfDatafieldsMod; j++)
                        {
                            b.AddRange(BitConverter.GetBytes(0f));
                        }

                        break;
                    }
                }

                byte[] line = b.ToArray();
                // For 6 fields both records are 8 + 16 = 24 bytes: four values, then two values
                // plus two zeros.
                control[1] = CheckAndGetTheLineLength(b.Count);
                Write(control);
                Write(line);
                control[0] = control[1];

                //*
                //* Write only a fill out 0 field for the datatype name (8 blanks)
                if (noOfDatafieldsLeft > 0)
                {
                    b.Clear();
                    // Continuation records carry eight blanks instead of the ident, which the
                    // reader treats as part of the same card.
                    BuildName(b, _blankName);
                }
            }
        }

        private static void BuildName(ICollection<byte> b, IEnumerable<byte> s)
        {
            foreach (byte i in s)
            {
                b.Add(i);
            }
        }

        private static byte CheckAndGetTheLineLength(int length)
        {
            // BitConverter.GetBytes on an int yields four bytes, so the branch below is always
            // taken.
            byte[] lineLength = BitConverter.GetBytes(length);
            if (lineLength.Length > 0)
            {
                // On little-endian machines this is the low-order byte, so a length of 300 would
                // be recorded as 44.
                return lineLength[0];
            }

            throw new ApplicationException("SiuWriter.CheckAndGetTheLineLength -- line length not legal.");
        }
    }
}
